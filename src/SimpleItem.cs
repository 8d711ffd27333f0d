/// <summary>
/// A plain inventory item (tools and other things the dog carries): buying or picking it up puts
/// one into a free bag slot, or into the chest when the bag is full.
/// </summary>
public class SimpleItem : AbstractItem, IBuyAble {
    public void OnBuy(bool bought) {
        Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, false);
    }
}
