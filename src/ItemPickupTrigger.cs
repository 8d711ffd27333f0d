using System;
using UnityEngine;

/// <summary>
/// The trigger around a free item (ItemBehaviour.PickupTrigger). When the dog enters it, the item
/// is picked up: gold, crystals, keys, portal parts, roll balls and useable items fly to their
/// stickers, plain items to the bag. With no room (the bag full, or for a useable item no free bag
/// or chest slot) the item bounces instead and waits; it tries again whenever a bag slot empties
/// (refreshTriggeredItems) while the dog is still there.
/// </summary>
public class ItemPickupTrigger : MonoBehaviour {
    public static Action refreshTriggeredItems;

    public ItemBehaviour item;

    private bool playerInside;
    private bool waiting;

    private ItemBehaviour Item {
        get {
            if (this.item == null) {
                this.item = this.GetComponentInParent<ItemBehaviour>();
            }
            return this.item;
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() == null) {
            return;
        }
        this.playerInside = true;
        this.OnTriggerBool();
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() != null) {
            this.playerInside = false;
        }
    }

    private void OnDisable() {
        this.playerInside = false;
    }

    private void OnDestroy() {
        this.SetValue(false);
    }

    /// <summary>
    /// true: the item waits for bag space; false: it no longer does (it was picked up).
    /// </summary>
    public void SetValue(bool value) {
        if (value == this.waiting) {
            return;
        }
        this.waiting = value;
        if (value) {
            refreshTriggeredItems += this.Retry;
        } else {
            refreshTriggeredItems -= this.Retry;
        }
    }

    private void Retry() {
        if (this.playerInside && this.isActiveAndEnabled) {
            this.OnTriggerBool();
        }
    }

    /// <summary>
    /// Tries the pickup of a free item by a living dog and says whether it started.
    /// </summary>
    public bool OnTriggerBool() {
        ItemBehaviour item = this.Item;
        if (item.state != ItemBehaviour.ItemState.Free) {
            return false;
        }
        if (Singleton<DeathContoller>.Instance != null && !Singleton<DeathContoller>.Instance.IsAlive) {
            return false;
        }
        Vector2 start = item.transform.position;
        Vector2 end = Singleton<PlayerController>.Instance.transform.position;
        if (item.IsUseableItem && !HasSlotFor(item.useableItem)) {
            this.SetValue(true);
            item.NoSpaceInBag();
            return false;
        }
        if (item.isGoldItem || item.isCrystalItem || item.isRollBallItem || item.isPortalItem || item.IsUseableItem || item is KeyBehaviour) {
            this.SetValue(false);
            item.PickupAsQuest(start, end);
            return true;
        }
        BagController bag = Singleton<BagController>.Instance;
        if (bag.IsFull()) {
            this.SetValue(true);
            item.NoSpaceInBag();
            return false;
        }
        this.SetValue(false);
        item.PickupAsItem(start, end, bag, bag.BagBar.Value);
        return true;
    }

    /// <summary>
    /// A useable item goes into a bag slot, or the chest when the bag slots are taken.
    /// </summary>
    private static bool HasSlotFor(AbstractItem useable) {
        try {
            Singleton<InventoryItemsController>.Instance.GetSlotForBuy(useable.ItemGUID, false);
            return true;
        } catch (NotEnoughEmptySlotsException) {
            return false;
        }
    }
}
