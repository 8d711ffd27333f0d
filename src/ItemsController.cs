using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the items lying in the world (ItemsInField) in three lists: plain items, gold and crystal
/// items, and useable items. A new game takes the items placed in the scene under ItemsInField; a
/// saved game replaces them with the stored DBDateItem records. Keys belong to ChestController.
/// </summary>
public class ItemsController : Singleton<ItemsController> {
    /// <summary>
    /// Prefabs of the items that belong to collections.
    /// </summary>
    public List<ItemBehaviour> items = new List<ItemBehaviour>();
    /// <summary>
    /// Prefabs of every other world item.
    /// </summary>
    public List<ItemBehaviour> prefabs = new List<ItemBehaviour>();

    public Transform ItemsInField;

    public List<ItemBehaviour> Items = new List<ItemBehaviour>();
    public List<ItemBehaviour> crystalsItems = new List<ItemBehaviour>();
    public List<ItemBehaviour> useableItemsBehaviour = new List<ItemBehaviour>();

    public GameObject specialTeleport;
    public GameObject specialTeleportTop;
    public GameObject specialTeleportTopText;
    public GameObject specialQuest;
    public GameObject specialQuestTop;
    public GameObject specialQuestTopText;
    public GameObject specialCollection;
    public GameObject specialCollectionTop;
    public GameObject specialCollectionTopText;

    private ItemBehaviour[] placedInScene;

    protected override void Awake() {
        base.Awake();
        // Taken before any Start, when others begin to add their own items under ItemsInField.
        this.placedInScene = this.ItemsInField.GetComponentsInChildren<ItemBehaviour>(true)
            .Where(i => !(i is KeyBehaviour))
            .ToArray();
    }

    private void Start() {
        this.Load();
    }

    public void Load() {
        DBController db = Singleton<DBController>.Instance;
        // Parameter 2100 is stored at the end of the first full save: without it this is a new game.
        if (db.GetParamData(2100) == null) {
            foreach (ItemBehaviour item in this.placedInScene) {
                this.Register(item);
            }
            return;
        }
        foreach (ItemBehaviour item in this.placedInScene) {
            Destroy(item.gameObject);
        }
        Singleton<MapController>.Instance.LoadMap();
        foreach (DBDateItem data in db.GetObjects<DBDateItem>().ToList()) {
            this.Create(data);
        }
    }

    /// <summary>
    /// An item buried in a cell that has been dug since is set free.
    /// </summary>
    private void Create(DBDateItem data) {
        ItemBehaviour prefab = null;
        AbstractItem useable = null;
        if (data.ItemType == ItemsTypes.USEABLE) {
            useable = Singleton<UseableItemController>.Instance.GetItem(data.Guid);
            prefab = useable != null ? useable.worldItem : null;
        } else {
            prefab = this.SearchByGUID(new Guid(data.Guid));
        }
        if (prefab == null) {
            Debug.LogWarning("No item prefab for " + data.Guid);
            Singleton<DBController>.Instance.AddToDeletableList(data);
            return;
        }
        ItemBehaviour item = Instantiate(prefab, this.ItemsInField);
        item.transform.position = new Vector3(data.PositionX, data.PositionY, item.transform.position.z);
        item.gameObject.SetActive(true);
        if (useable != null) {
            item.InitAsUseable(useable);
            item.IsUseableItem = true;
        }
        item.SetCount(data.Count);
        item.EnableText();
        item.DbData = data;
        ItemBehaviour.ItemState state = data.State;
        if (state == ItemBehaviour.ItemState.Underground) {
            BlockController block = Singleton<MapController>.Instance.getBC(item.transform.position);
            if (block == null || block.IsEmpty) {
                state = ItemBehaviour.ItemState.Free;
            }
        }
        if (state == ItemBehaviour.ItemState.Underground) {
            item.state = ItemBehaviour.ItemState.Underground;
        } else {
            item.IsContainded = false;
            item.WaitForPickup();
        }
        this.Register(item);
    }

    private void Register(ItemBehaviour item) {
        if (item.isGoldItem || item.isCrystalItem) {
            this.crystalsItems.Add(item);
        } else if (item.IsUseableItem) {
            this.useableItemsBehaviour.Add(item);
        } else {
            this.Items.Add(item);
        }
    }

    /// <summary>
    /// The buried item lying in a cell, or null.
    /// </summary>
    public ItemBehaviour GetBuriedItem(Vector2 cell) {
        return this.AllItems().FirstOrDefault(i => i.state == ItemBehaviour.ItemState.Underground
            && Mathf.Round(i.transform.position.x) == cell.x && Mathf.Round(i.transform.position.y) == cell.y);
    }

    /// <summary>
    /// The prefab of that GUID among the item prefabs and the gold and crystal prefabs.
    /// </summary>
    public ItemBehaviour SearchByGUID(Guid guid) {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        return this.items.Concat(this.prefabs)
            .Concat(new[] { inventory.GoldAsGood, inventory.crystalAsGood })
            .FirstOrDefault(p => p != null && p.ItemGUID == guid);
    }

    private IEnumerable<ItemBehaviour> AllItems() {
        this.Items.RemoveAll(i => i == null);
        this.crystalsItems.RemoveAll(i => i == null);
        this.useableItemsBehaviour.RemoveAll(i => i == null);
        return this.Items.Concat(this.crystalsItems).Concat(this.useableItemsBehaviour);
    }

    public void SaveFull() {
        this.Save(true);
    }

    /// <summary>
    /// Items buried or lying free are written (ItemBehaviour.Save writes only what moved); a partial
    /// save skips buried items already stored. Items on their way to the bag or in it are not
    /// world items any more.
    /// </summary>
    public void Save(bool full) {
        foreach (ItemBehaviour item in this.AllItems().ToList()) {
            if (item.state != ItemBehaviour.ItemState.Underground && item.state != ItemBehaviour.ItemState.Free) {
                continue;
            }
            if (!full && item.state == ItemBehaviour.ItemState.Underground && item.DbData != null) {
                continue;
            }
            item.Save();
        }
    }
}
