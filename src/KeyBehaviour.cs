/// <summary>
/// A chest key lying in the world. Its record is a DBDataKey rather than an item record.
/// </summary>
public class KeyBehaviour : ItemBehaviour {
    public DBDataKey data;

    public override bool IsKey {
        get { return true; }
    }

    public override void Save() {
        if (this.data == null) {
            this.data = new DBDataKey();
            this.data.Guid = this.ItemGUIDString;
        }
        if (this.data.OID != 0 && this.transform.position.x == this.data.PositionX && this.transform.position.y == this.data.PositionY) {
            return;
        }
        this.data.PositionX = this.transform.position.x;
        this.data.PositionY = this.transform.position.y;
        Singleton<DBController>.Instance.AddObject(this.data);
    }
}
