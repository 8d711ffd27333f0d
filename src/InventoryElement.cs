using Helpers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bag slot of the item panel: the item's icon and count, or the lock of a blocked slot.
/// </summary>
public class InventoryElement : MonoBehaviour {
    public int slotNumber;
    public ItemData item;
    public Image icon;
    public Text countText;
    public GameObject lockObject;

    public bool IsBlocked { get; private set; }

    public void SetItem(ItemData data) {
        this.item = data != null && data.item != null && data.count > 0 ? data : null;
        if (this.item == null) {
            this.icon.sprite = null;
            this.icon.gameObject.SetActive(false);
            this.countText.text = string.Empty;
            return;
        }
        this.icon.sprite = this.item.item.GetIcon();
        this.icon.gameObject.SetActive(true);
        this.countText.text = this.item.count > 1 ? this.item.count.ToString() : string.Empty;
    }

    public void SetBlocked(bool blocked) {
        this.IsBlocked = blocked;
        this.lockObject.SetActive(blocked);
    }

    /// <summary>
    /// For the STONE tutorial the first slot shows the tutorial's TNT, the item the player is
    /// shown how to use; the next panel update shows the real contents again.
    /// </summary>
    public void TempInitForTutorial() {
        if (this.slotNumber != 0 || this.item != null || IngameTutorial.instance == null || IngameTutorial.instance.tnt == null) {
            return;
        }
        this.icon.sprite = IngameTutorial.instance.tnt.GetIcon();
        this.icon.gameObject.SetActive(true);
    }
}
