/*
 * Each placed charge is a Charge entry holding the spawned TNT, its seconds left and its database
 * record, if any. Update counts every entry down by frame time. Explode removes the entry, breaks
 * stones, hurts a player within the blast radius and destroys the object. Start rebuilds charges
 * from saved records, and Save writes them back with the time left in milliseconds. Records of
 * exploded or unusable charges go to the deletable list.
 */
using System.Collections.Generic;
using System.Linq;
using Helpers;
using UnityEngine;

/// <summary>
/// Useable items: finds their prefabs by guid, places a TNT charge from the bag at the dog and
/// explodes it when its time is up. Placed charges are saved as DBDataUseableItem records.
/// </summary>
public class UseableItemController : Singleton<UseableItemController> {
    /// <summary>
    /// Searched first by GetItem; the inventory's prefabs are the fallback.
    /// </summary>
    public List<AbstractItem> items = new List<AbstractItem>();
    public Transform placedParent;

    /// <summary>
    /// One armed charge; data stays null for a bag-placed charge until its first Save.
    /// </summary>
    private class Charge {
        public TNTBehaviour tnt;
        public float timeLeft;
        public DBDataUseableItem data;
    }

    private readonly List<Charge> charges = new List<Charge>();

    void Start() {
        // ToList copies the records before the loop places or deletes them.
        foreach (DBDataUseableItem data in Singleton<DBController>.Instance.GetObjects<DBDataUseableItem>().ToList()) {
            TNTBehaviour prefab = this.GetItem(data.Guid) as TNTBehaviour;
            // Records of another type, or whose guid finds no TNT prefab, are queued for deletion
            // instead of placed.
            if (data.Type != UseableItemsTypes.TNT || prefab == null) {
                Singleton<DBController>.Instance.AddToDeletableList(data);
                continue;
            }
            // IntValue holds milliseconds left, so 2500 gives 2.5 s; the tutorial flag is restored
            // after Place has cleared it.
            this.Place(prefab, new Vector3(data.PositionX, data.PositionY, 0f), data.IntValue / 1000f, data).isTutotoralTnt = data.BoolValue;
        }
    }

    public AbstractItem GetItem(string guid) {
        // Guid.ToString gives the lowercase hyphenated form, so the stored text must match it
        // exactly.
        AbstractItem item = this.items.FirstOrDefault(i => i != null && i.ItemGUID.ToString() == guid);
        if (item == null && Singleton<InventoryItemsController>.Instance != null) {
            item = Singleton<InventoryItemsController>.Instance.GetItemPrefab(guid);
        }
        return item;
    }

    /// <summary>
    /// Dropping a bag item into the world: a TNT is taken from the slot and placed at the dog.
    /// During the STONE tutorial the first slot holds the tutorial's own TNT.
    /// </summary>
    public void UseBagItem(int slot) {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        TNTBehaviour tnt = null;
        // While the tutorial blocks the dog, slot 0 places the tutorial's TNT and the bag is left
        // unchanged.
        if (slot == 0 && IngameTutorial.instance != null && IngameTutorial.instance.BlockDog()) {
            tnt = IngameTutorial.instance.tnt as TNTBehaviour;
        } else {
            ItemData data;
            // A missing slot, or one holding anything but a TNT, places nothing.
            if (inventory.inventoryItems.TryGetValue(slot, out data) && data != null) {
                tnt = data.item as TNTBehaviour;
            }
            if (tnt != null) {
                // The slot is changed through AddToSlot with -1 only when it held a TNT.
                inventory.AddToSlot(true, slot, -1);
            }
        }
        if (tnt == null) {
            return;
        }
        // A bag charge starts at the player's position with the prefab's explodeDelay and no
        // record.
        TNTBehaviour charge = this.Place(tnt, Singleton<PlayerController>.Instance.transform.position, tnt.explodeDelay, null);
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnTntUse(charge);
        }
    }

    private TNTBehaviour Place(TNTBehaviour prefab, Vector3 position, float time, DBDataUseableItem data) {
        // The copy is activated, so it runs even when the source object is inactive.
        GameObject go = Instantiate<GameObject>(prefab.gameObject, this.placedParent);
        go.transform.position = position;
        go.SetActive(true);
        TNTBehaviour tnt = go.GetComponent<TNTBehaviour>();
        // Every new charge starts as non-tutorial; callers set the flag afterwards.
        tnt.isTutotoralTnt = false;
        this.charges.Add(new Charge { tnt = tnt, timeLeft = time, data = data });
        return tnt;
    }

    void Update() {
        // Iterates over a copy because Explode removes entries from the list.
        foreach (Charge charge in this.charges.ToList()) {
            // Uses scaled frame time, so the countdown stops while timeScale is 0.
            charge.timeLeft -= Time.deltaTime;
            if (charge.timeLeft <= 0f) {
                this.Explode(charge);
            }
        }
    }

    private void Explode(Charge charge) {
        this.charges.Remove(charge);
        if (charge.data != null) {
            // The record of a saved charge is queued for deletion, so the charge does not return
            // on the next Start.
            Singleton<DBController>.Instance.AddToDeletableList(charge.data);
        }
        TNTBehaviour tnt = charge.tnt;
        Vector2 position = tnt.transform.position;
        Singleton<StonesController>.Instance.BreakStonesNear(position, tnt.explodeRadius);
        PlayerController player = Singleton<PlayerController>.Instance;
        // The player loses healthDecreaseFromSmallExplode only within explodeRadius of the blast
        // and when BuffController allows stone and TNT damage.
        if (player != null && Vector2.Distance(player.transform.position, position) <= tnt.explodeRadius
            && Singleton<BuffController>.Instance.CanDamageByStoneAndTnt()) {
            Singleton<HealthController>.Instance.AddHealth(-Singleton<HealthController>.Instance.healthDecreaseFromSmallExplode);
        }
        Singleton<MapController>.Instance.PlayDustAnim(position);
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnTntExplode(tnt);
        }
        // Destroyed last, after the tutorial has seen it.
        Destroy(tnt.gameObject);
    }

    public void Save() {
        foreach (Charge charge in this.charges) {
            // A charge placed from the bag gets its record on its first save; later saves update
            // that same record.
            if (charge.data == null) {
                charge.data = new DBDataUseableItem();
                charge.data.Type = UseableItemsTypes.TNT;
                charge.data.Guid = charge.tnt.ItemGUID.ToString();
            }
            charge.data.PositionX = charge.tnt.transform.position.x;
            charge.data.PositionY = charge.tnt.transform.position.y;
            // Rounds up to whole milliseconds, so 1.2344 s is stored as 1235.
            charge.data.IntValue = Mathf.CeilToInt(charge.timeLeft * 1000f);
            charge.data.BoolValue = charge.tnt.isTutotoralTnt;
            Singleton<DBController>.Instance.AddObject(charge.data);
        }
    }
}
