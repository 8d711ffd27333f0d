/// <summary>
/// The TNT charge: bought into the bag, placed from the bag by UseableItemController and exploding
/// there after explodeDelay seconds, breaking stones and hurting the dog within explodeRadius.
/// </summary>
public class TNTBehaviour : AbstractItem, IBuyAble {
    public bool isTutotoralTnt;
    public float explodeDelay = 3f;
    public float explodeRadius = 1.5f;

    public void OnBuy(bool bought) {
        Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, false);
    }
}
