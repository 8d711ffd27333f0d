namespace Game.Purchase.Android {
    /// <summary>
    /// A pack of crystals sold for real money: buying it opens the store purchase, and the store's
    /// confirmation adds the crystals.
    /// </summary>
    public class CrystalsAsGoods : AbstractItem, IBuyAble {
        public int money;

        public void OnBuy(bool bought) {
            BillingController.instance.BuyItem(this.storeID);
        }

        public override void FinishBuy() {
            Singleton<CrystalController>.Instance.AddCrystals(this.money);
        }
    }
}
