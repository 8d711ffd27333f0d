namespace Helpers {
    /// <summary>
    /// The master key (crowbar) item that sits in the bag; buying it is remembered (SaveBuyInfoMasterKey).
    /// </summary>
    public class MasterKey : AbstractItem, IBuyAble {
        public void OnBuy(bool bought) {
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, false);
            if (bought) {
                Singleton<InventoryItemsController>.Instance.SaveBuyInfoMasterKey();
            }
        }
    }
}
