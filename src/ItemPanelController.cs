using Helpers;
using UnityEngine;

/// <summary>
/// The bag panel: one InventoryElement a bag slot, refreshed from the inventory's change events.
/// </summary>
public class ItemPanelController : MonoBehaviour {
    public static bool openedOnRightSide;

    public InventoryElement[] elements;
    /// <summary>
    /// The shown part of the panel; this component's own object stays active.
    /// </summary>
    public GameObject panel;

    private void Start() {
        for (int i = 0; i < this.elements.Length; i++) {
            this.elements[i].slotNumber = i;
        }
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        inventory.OnInventoryItemsChange += this.OnInventoryItemsChange;
        inventory.OnChangeBlockOfInventorySlot += this.OnChangeBlockOfInventorySlot;
        this.UpdatePanel();
    }

    private void OnDestroy() {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        if (inventory != null) {
            inventory.OnInventoryItemsChange -= this.OnInventoryItemsChange;
            inventory.OnChangeBlockOfInventorySlot -= this.OnChangeBlockOfInventorySlot;
        }
    }

    private void Update() {
        // The STONE tutorial shows a stand-in item in the first slot until it ends or resets.
        if (IngameTutorial.instance != null && IngameTutorial.instance.refreshInventory) {
            IngameTutorial.instance.refreshInventory = false;
            this.UpdatePanel();
        }
    }

    private void OnInventoryItemsChange(int slot, ItemData data) {
        if (slot >= 0 && slot < this.elements.Length) {
            this.elements[slot].SetItem(data);
        }
    }

    private void OnChangeBlockOfInventorySlot(int slot, bool blocked) {
        if (slot >= 0 && slot < this.elements.Length) {
            this.elements[slot].SetBlocked(blocked);
        }
    }

    public bool IsOpened() {
        return this.panel.activeSelf;
    }

    public void Open(bool onRightSide) {
        openedOnRightSide = onRightSide;
        this.panel.SetActive(true);
        this.UpdatePanel();
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnOpenInventory();
        }
    }

    public void Close(bool force) {
        if (!this.panel.activeSelf) {
            return;
        }
        this.panel.SetActive(false);
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnCloseInventory();
        }
    }

    public void UpdatePanel() {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        for (int i = 0; i < this.elements.Length; i++) {
            ItemData data;
            inventory.inventoryItems.TryGetValue(i, out data);
            this.elements[i].SetItem(data);
            this.elements[i].SetBlocked(inventory.IsBlocked(i));
        }
    }

    /// <summary>
    /// Takes one item out of the slot; -1 means no slot and does nothing.
    /// </summary>
    public void RemoveItem(int slot) {
        if (slot < 0 || !Singleton<InventoryItemsController>.Instance.inventoryItems.ContainsKey(slot)) {
            return;
        }
        Singleton<InventoryItemsController>.Instance.AddToSlot(true, slot, -1);
    }

    /// <summary>
    /// A blocked slot asks to be unlocked; any other slot uses its item (UseableItemController).
    /// </summary>
    public void OnClick(InventoryElement element) {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        if (inventory.IsBlocked(element.slotNumber)) {
            inventory.UnBlockInventorySlot(element.slotNumber);
            return;
        }
        Singleton<UseableItemController>.Instance.UseBagItem(element.slotNumber);
    }
}
