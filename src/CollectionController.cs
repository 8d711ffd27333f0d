using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tracks which collection items the dog has found (an item counts once it reaches the bag). The
/// collection items are ItemsController.items. Saved under param id 1620: a full save writes
/// always, otherwise only after a change.
/// </summary>
public class CollectionController : Singleton<CollectionController> {
    public const int PARAM_ID = 1620;

    private HashSet<string> collected = new HashSet<string>();
    private DBParametrData data;
    private bool changed;

    protected override void Awake() {
        base.Awake();
        this.data = Singleton<DBController>.Instance.GetParamData(PARAM_ID);
        if (this.data != null && !string.IsNullOrEmpty(this.data.StringValue)) {
            this.collected = new HashSet<string>(this.data.StringValue.Split(';'));
        }
    }

    public bool IsItemCollected(string guid) {
        return this.collected.Contains(guid);
    }

    public void AddItem(ItemBehaviour item) {
        if (item.AchievmentGroup != null && this.collected.Add(item.ItemGUIDString)) {
            this.changed = true;
        }
    }

    /// <summary>
    /// True once every collection item has been found (false when there are none).
    /// </summary>
    public bool HaveCollectionsCompleted() {
        var items = Singleton<ItemsController>.Instance.items;
        return items.Any() && items.All(i => IsItemCollected(i.ItemGUIDString));
    }

    public void Save(bool full = false) {
        if (!this.changed && !full) {
            return;
        }
        if (this.data == null) {
            this.data = new DBParametrData(PARAM_ID);
        }
        this.data.StringValue = string.Join(";", this.collected);
        Singleton<DBController>.Instance.AddObject(this.data, false);
        this.changed = false;
    }
}
