using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manages the boxes and keys lying in the world and saves them as DBDataBox and DBDataKey
/// records. A new game takes the boxes placed under boxesParent and the keys placed under
/// ItemsController.ItemsInField; a saved game replaces them with the stored records.
/// </summary>
public class ChestController : Singleton<ChestController> {
    /// <summary>
    /// Hints are on: a closed box shows its cloud when the player comes near.
    /// </summary>
    public static bool showBoxHint = true;

    /// <summary>
    /// One prefab per BoxTypes value.
    /// </summary>
    public BoxBehaviour[] boxPrefabs;
    public Transform boxesParent;

    public List<BoxBehaviour> boxes = new List<BoxBehaviour>();
    public List<KeyBehaviour> keys = new List<KeyBehaviour>();

    private BoxBehaviour[] placedBoxes;
    private KeyBehaviour[] placedKeys;

    protected override void Awake() {
        base.Awake();
        this.placedBoxes = this.boxesParent.GetComponentsInChildren<BoxBehaviour>();
        this.placedKeys = Singleton<ItemsController>.Instance.ItemsInField.GetComponentsInChildren<KeyBehaviour>();
    }

    void Start() {
        DBController db = Singleton<DBController>.Instance;
        // Parameter 2100 is stored at the end of the first full save: without it this is a new game.
        if (db.GetParamData(2100) == null) {
            this.boxes.AddRange(this.placedBoxes);
            foreach (KeyBehaviour key in this.placedKeys) {
                SetFree(key);
            }
            return;
        }
        foreach (BoxBehaviour box in this.placedBoxes) {
            Destroy(box.gameObject);
        }
        foreach (KeyBehaviour key in this.placedKeys) {
            Destroy(key.gameObject);
        }
        foreach (DBDataBox record in db.GetObjects<DBDataBox>().ToList()) {
            GameObject go = Instantiate<GameObject>(this.boxPrefabs[(int)record.type].gameObject, this.boxesParent);
            go.SetActive(true);
            BoxBehaviour box = go.GetComponent<BoxBehaviour>();
            box.Load(record);
            this.boxes.Add(box);
        }
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        foreach (DBDataKey record in db.GetObjects<DBDataKey>().ToList()) {
            KeyBehaviour prefab = inventory.keysPrefabs.FirstOrDefault(k => k.ItemGUIDString == record.Guid);
            if (prefab == null) {
                db.AddToDeletableList(record);
                continue;
            }
            GameObject go = Instantiate<GameObject>(prefab.gameObject, Singleton<ItemsController>.Instance.ItemsInField);
            go.transform.position = new Vector3(record.PositionX, record.PositionY, go.transform.position.z);
            go.SetActive(true);
            KeyBehaviour key = go.GetComponent<KeyBehaviour>();
            key.data = record;
            SetFree(key);
        }
    }

    private void SetFree(KeyBehaviour key) {
        key.IsContainded = false;
        key.WaitForPickup();
        this.keys.Add(key);
    }

    /// <summary>
    /// The next key prefab that is neither in the bag nor lying in the world.
    /// </summary>
    public KeyBehaviour GetNextKey() {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        return inventory.keysPrefabs.FirstOrDefault(k => !inventory.CheckKey(k)
            && !this.keys.Any(w => w != null && w.ItemGUIDString == k.ItemGUIDString));
    }

    /// <summary>
    /// Forgets a key that was picked up: its record goes, and it goes into the bag if it is not
    /// there yet.
    /// </summary>
    public void Remove(KeyBehaviour key) {
        DBController db = Singleton<DBController>.Instance;
        if (key.data != null && !db.deleteObjectsInNext.Contains(key.data)) {
            db.AddToDeletableList(key.data);
        }
        this.keys.Remove(key);
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        KeyBehaviour prefab = inventory.keysPrefabs.FirstOrDefault(k => k.ItemGUIDString == key.ItemGUIDString);
        inventory.AddKeyInBag(prefab != null ? prefab : key);
    }

    public BoxBehaviour GetNearestClosedBox(Vector3 position, float radius) {
        return this.boxes
            .Where(b => b != null && b.IsClose() && Vector3.Distance(b.transform.position, position) <= radius)
            .OrderBy(b => Vector3.Distance(b.transform.position, position))
            .FirstOrDefault();
    }

    public void Save() {
        foreach (BoxBehaviour box in this.boxes) {
            if (box != null) {
                box.Save();
            }
        }
        foreach (KeyBehaviour key in this.keys) {
            if (key != null) {
                key.Save();
            }
        }
    }
}
