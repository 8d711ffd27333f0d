namespace Helpers {
    /// <summary>
    /// A shop or reward item that grants gold, the counterpart of CrystalsAsGoods: buying it opens
    /// the store purchase, and the store's confirmation adds the gold.
    /// </summary>
    public class GoldAsGoods : AbstractItem, IBuyAble {
        public int money;

        public void OnBuy(bool bought) {
            BillingController.instance.BuyItem(this.storeID);
        }

        public override void FinishBuy() {
            Singleton<MoneyController>.Instance.AddMoney(this.money);
        }
    }
}
