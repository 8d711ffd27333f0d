using System.Linq;
using UnityEngine;

/// <summary>
/// A box or chest in the world, saved as a DBDataBox. The player opens a box by touching it; a
/// chest also needs a key (the required one, or any when none is set) or a master key. Opening
/// throws out its items.
/// </summary>
public class BoxBehaviour : MonoBehaviour {
    public BoxTypes type;
    /// <summary>
    /// GUIDs of the items (AbstractItem prefabs) inside.
    /// </summary>
    public string[] items = new string[0];
    /// <summary>
    /// GUID of the key that opens this chest; empty means any key.
    /// </summary>
    public string requiredKey = string.Empty;
    public SpriteRenderer spriteRenderer;
    public Sprite openedSprite;
    public GameObject cloudPrefab;
    public Animator CloudAnimation;

    private bool closed = true;
    private bool changed;
    private Rigidbody2D body;

    public DBDataBox data { get; set; }

    public Rigidbody2D rigidbody2D {
        get {
            if (this.body == null) {
                this.body = GetComponent<Rigidbody2D>();
            }
            return this.body;
        }
    }

    public bool IsChest {
        get { return this.type == BoxTypes.Chest; }
    }

    public void Load(DBDataBox record) {
        this.data = record;
        this.type = record.type;
        this.items = record.Items ?? new string[0];
        this.requiredKey = record.Guid ?? string.Empty;
        transform.position = new Vector3(record.PositionX, record.PositionY, transform.position.z);
        this.closed = record.IsClosed;
        if (!this.closed) {
            ShowOpened();
        }
    }

    public bool IsClose() {
        return this.closed;
    }

    /// <summary>
    /// The collider belongs to the player.
    /// </summary>
    public bool CheckOnlyPlayer(Collider2D other) {
        return other.GetComponent<PlayerController>() != null;
    }

    /// <summary>
    /// Opens the box when the player touches it and may open it; true when it did.
    /// </summary>
    public bool CheckPlayer(Collider2D other) {
        if (!CheckOnlyPlayer(other) || !this.closed || !TakeKey()) {
            return false;
        }
        Open();
        return true;
    }

    private bool TakeKey() {
        if (!this.IsChest) {
            return true;
        }
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        KeyBehaviour key = inventory.keysPrefabs.FirstOrDefault(k => inventory.CheckKey(k)
            && (string.IsNullOrEmpty(this.requiredKey) || k.ItemGUIDString == this.requiredKey));
        if (key != null) {
            inventory.RemoveKey(key);
            return true;
        }
        if (inventory.IsHaveMasterKey()) {
            inventory.DeleteMasterKey();
            return true;
        }
        return false;
    }

    public void Open() {
        this.closed = false;
        this.changed = true;
        ShowOpened();
        if (this.CloudAnimation != null) {
            this.CloudAnimation.gameObject.SetActive(false);
        }
        foreach (string guid in this.items) {
            AbstractItem item = Singleton<InventoryItemsController>.Instance.GetItemPrefab(guid);
            if (item != null) {
                item.InstanteAndThrowItem(transform.position + new Vector3(0f, 0.25f), new Vector2(0f, 200f));
            }
        }
        this.items = new string[0];
    }

    private void ShowOpened() {
        if (this.spriteRenderer != null && this.openedSprite != null) {
            this.spriteRenderer.sprite = this.openedSprite;
        }
    }

    /// <summary>
    /// Creates the hint cloud over the box on first use.
    /// </summary>
    public void SpawnCloudAnim() {
        if (this.CloudAnimation != null) {
            return;
        }
        GameObject cloud = Instantiate<GameObject>(this.cloudPrefab, transform);
        cloud.transform.localPosition = new Vector3(0f, 1f, 0f);
        this.CloudAnimation = cloud.GetComponent<Animator>();
    }

    public void Save() {
        if (this.data == null) {
            this.data = new DBDataBox();
            this.changed = true;
        }
        if (!this.changed && this.data.PositionX == transform.position.x && this.data.PositionY == transform.position.y) {
            return;
        }
        this.data.PositionX = transform.position.x;
        this.data.PositionY = transform.position.y;
        this.data.Items = this.items;
        this.data.Guid = this.requiredKey;
        this.data.IsClosed = this.closed;
        this.data.type = this.type;
        this.data.IsChest = this.IsChest;
        Singleton<DBController>.Instance.AddObject(this.data, false);
        this.changed = false;
    }
}
