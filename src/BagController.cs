using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The dog's bag of dug items: the field items that fly to or sit in the bag (inactive). BagBar
/// shows how full it is (1 = full). Items are sold for gold at the sell place and thrown back into
/// the world on death. Bag items leave the items table when they land, so the bag keeps their
/// GUIDs itself (a DBBagData under param id 1420) and makes them anew on the next start.
/// </summary>
public class BagController : Singleton<BagController> {
    public const int PARAM_ID = 1420;

    public CircleBarBehaviour BagBar;
    public int capacity = 10;
    /// <summary>
    /// Seconds between two items sold.
    /// </summary>
    public float sellDelay = 0.3f;

    private List<ItemBehaviour> bag = new List<ItemBehaviour>();
    private DBParametrData data;
    private bool sellingNow;
    private bool loaded;

    public List<ItemBehaviour> Items {
        get { return this.bag; }
    }

    void Start() {
        Load();
    }

    /// <summary>
    /// Makes the saved bag items once, before the bag is first read or saved.
    /// </summary>
    private void Load() {
        if (this.loaded) {
            return;
        }
        this.loaded = true;
        this.data = Singleton<DBController>.Instance.GetParamData(PARAM_ID);
        if (this.data != null && !string.IsNullOrEmpty(this.data.StringValue)) {
            DBBagData saved = (DBBagData)DBController.DeserializeObject<DBBagData>(this.data.StringValue);
            foreach (string guid in saved.ItemsInBag ?? new string[0]) {
                Restore(guid);
            }
        }
        UpdateBag();
    }

    private void Restore(string guid) {
        ItemsController items = Singleton<ItemsController>.Instance;
        ItemBehaviour prefab = items.SearchByGUID(new Guid(guid)).GetComponent<ItemBehaviour>();
        GameObject go = Instantiate<GameObject>(prefab.gameObject);
        go.transform.SetParent(items.ItemsInField);
        go.transform.position = items.ItemsInField.position;
        go.SetActive(true);
        ItemBehaviour item = go.GetComponent<ItemBehaviour>();
        item.state = ItemBehaviour.ItemState.InBag;
        // A record matching the position keeps the item out of the items table until it moves.
        item.DbData = new DBDateItem { Guid = guid, PositionX = go.transform.position.x, PositionY = go.transform.position.y };
        go.SetActive(false);
        items.Items.Add(item);
    }

    void Update() {
        Load();
        Refresh();
    }

    /// <summary>
    /// Items count as soon as they fly to the bag, so a full bag refuses further pickups.
    /// </summary>
    private void Refresh() {
        this.bag = Singleton<ItemsController>.Instance.Items
            .Where(i => i != null && IsBagItem(i)
                && (i.state == ItemBehaviour.ItemState.IsFlyingToBag || i.state == ItemBehaviour.ItemState.InBag))
            .ToList();
        this.BagBar.SetValue((float)this.bag.Count / this.capacity, false, false);
    }

    private static bool IsBagItem(ItemBehaviour item) {
        return !item.isPortalItem && !item.isCrystalItem && !item.isGoldItem && !item.isRollBallItem
            && !item.IsUseableItem && !(item is KeyBehaviour);
    }

    /// <summary>
    /// Called after an item lands in the bag: refreshes the contents and the bar, and counts
    /// collection items as found.
    /// </summary>
    public void UpdateBag() {
        Refresh();
        foreach (ItemBehaviour item in this.bag) {
            Singleton<CollectionController>.Instance.AddItem(item);
        }
    }

    public bool HaveItems() {
        return this.bag.Any();
    }

    public bool IsFull() {
        return this.bag.Count >= this.capacity;
    }

    /// <summary>
    /// Sells everything in the bag: each item rises over the dog, shows its price and pays it out.
    /// </summary>
    public void SellBag() {
        if (this.sellingNow || !HaveItems()) {
            return;
        }
        StartCoroutine(SellCoroutine(this.bag.Where(i => i.state == ItemBehaviour.ItemState.InBag).ToList()));
    }

    private IEnumerator SellCoroutine(List<ItemBehaviour> items) {
        this.sellingNow = true;
        foreach (ItemBehaviour item in items) {
            Singleton<ItemsController>.Instance.Items.Remove(item);
            Singleton<DBController>.Instance.AddToDeletableList(item.DbData);
            item.StartCoroutine(item.ToGoldAsCoroutine(Singleton<PlayerController>.Instance));
            yield return new WaitForSeconds(this.sellDelay);
        }
        this.sellingNow = false;
        UpdateBag();
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnSellBag();
        }
    }

    /// <summary>
    /// Throws every bag item back out around the dog, free to be picked up again.
    /// </summary>
    public void SpawnAllBag() {
        Vector3 position = Singleton<PlayerController>.Instance.transform.position;
        foreach (ItemBehaviour item in this.bag.Where(i => i.state == ItemBehaviour.ItemState.InBag).ToList()) {
            item.gameObject.SetActive(true);
            item.transform.position = position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.25f, 0f);
            item.transform.localScale = Vector3.one;
            item.SpriteRenderer.gameObject.SetActive(true);
            item.SpriteRenderer.transform.localScale = Vector3.one;
            item.SpriteRenderer.transform.localPosition = Vector3.zero;
            item.IsContainded = false;
            item.WaitForPickup();
        }
        UpdateBag();
    }

    public void Save() {
        Load();
        Refresh();
        // Items still flying keep their items-table record, so only landed ones are listed.
        string[] guids = this.bag.Where(i => i.state == ItemBehaviour.ItemState.InBag).Select(i => i.ItemGUIDString).ToArray();
        string value = DBController.SerializeObject(new DBBagData { ItemsInBag = guids });
        if (this.data == null) {
            this.data = new DBParametrData(PARAM_ID);
        }
        if (this.data.OID != 0 && this.data.StringValue == value) {
            return;
        }
        this.data.StringValue = value;
        Singleton<DBController>.Instance.AddObject(this.data, false);
    }
}
