using System;
using UnityEngine;

/// <summary>
/// Prefab component for one kind of item: its name, icon, price and GUID. Items in the bag, the
/// chest and the shop point at these prefabs.
/// </summary>
public abstract class AbstractItem : MonoBehaviour {
    /// <summary>
    /// Localisation key of the item's name; also the sort key of the item list.
    /// </summary>
    public string Name;
    public Sprite icon;
    /// <summary>
    /// Null when the item is not for sale.
    /// </summary>
    public BuyAbleItem buyAbleParams;
    /// <summary>
    /// Product id in the store, for real-money items.
    /// </summary>
    public string storeID;
    /// <summary>
    /// A countable item is handed out as one world object carrying a count.
    /// </summary>
    public bool countableItem;
    /// <summary>
    /// World object spawned when this item is thrown out (gold and crystals use their own
    /// prefabs from InventoryItemsController).
    /// </summary>
    public ItemBehaviour worldItem;

    private GuidForObject guidForObject;

    public GuidForObject GuidForObject {
        get {
            if (!this.guidForObject) {
                this.guidForObject = GetComponent<GuidForObject>();
            }
            return this.guidForObject;
        }
    }

    public Guid ItemGUID {
        get { return this.GuidForObject.ItemGUID; }
    }

    public virtual Sprite GetIcon() {
        return this.icon;
    }

    public virtual BuyAbleItem GetBuyAbleParams() {
        return this.buyAbleParams;
    }

    public bool IsBuyable() {
        return GetBuyAbleParams() != null;
    }

    /// <summary>
    /// Delivers an item bought with real money once the store confirms it: one unit.
    /// </summary>
    public virtual void FinishBuy() {
        OnGetByRoll(1, true);
    }

    /// <summary>
    /// Hands over count units at once, without a world object: gold and crystals go to their
    /// counters, other items are bought for free or put into a bag or chest slot.
    /// </summary>
    public virtual void OnGetByRoll(int count, bool bought) {
        ItemBehaviour prefab = GetWorldPrefab();
        if (prefab != null && prefab.isGoldItem) {
            Singleton<MoneyController>.Instance.AddMoney(count);
            return;
        }
        if (prefab != null && prefab.isCrystalItem) {
            Singleton<CrystalController>.Instance.AddCrystals(count);
            return;
        }
        for (int i = 0; i < count; i++) {
            if (this is IBuyAble) {
                (this as IBuyAble).OnBuy(bought);
            } else {
                Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, false);
            }
        }
    }

    /// <summary>
    /// Spawns a free world object for this item at position and pushes it with force (one physics
    /// step of that force). It waits there to be picked up.
    /// </summary>
    public virtual ItemBehaviour InstanteAndThrowItem(Vector3 position, Vector2 force) {
        ItemBehaviour prefab = GetWorldPrefab();
        GameObject go = Instantiate<GameObject>(prefab.gameObject);
        ItemBehaviour item = go.GetComponent<ItemBehaviour>();
        ItemsController items = Singleton<ItemsController>.Instance;
        go.transform.SetParent(items.ItemsInField);
        go.transform.position = position;
        go.SetActive(true);
        item.InitAsUseable(this);
        if (item.isGoldItem || item.isCrystalItem) {
            items.crystalsItems.Add(item);
        } else {
            item.IsUseableItem = true;
            items.useableItemsBehaviour.Add(item);
        }
        item.IsContainded = false;
        item.WaitForPickup();
        Rigidbody2D body = go.GetComponent<Rigidbody2D>();
        if (body != null) {
            body.velocity = force * 0.02f;
        }
        return item;
    }

    protected ItemBehaviour GetWorldPrefab() {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        if (inventory != null && inventory.GoldAsGood != null && inventory.GoldAsGood.useableItem == this) {
            return inventory.GoldAsGood;
        }
        if (inventory != null && inventory.crystalAsGood != null && inventory.crystalAsGood.useableItem == this) {
            return inventory.crystalAsGood;
        }
        return this.worldItem;
    }
}
