/*
 * When pressure touch is on, a drop onto this inventory slot opens the item panel for it if the
 * slot holds an item or is blocked.
 */
using UnityEngine;

public class PressurePointerUpHandler : MonoBehaviour, UnityEngine.EventSystems.IDropHandler
{
    private InventoryElement element;

    void Start()
    {
        // OnDrop relies on this InventoryElement, which is cached in Start from the same object.
        element = GetComponent<InventoryElement>();
    }

    public void OnDrop(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (TouchBehaviour.PRESSURE_TOUCH)
        {
            if (element.item != null || Singleton<InventoryItemsController>.Instance.IsBlocked(element.slotNumber))
            {
                Singleton<InventoryItemsController>.Instance.itemPanelController.OnClick(element);
            }
        }
    }
}
