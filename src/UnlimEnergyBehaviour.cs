using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Purchase.Android {
    /// <summary>
    /// The shop row for unlimited energy: its button buys storeID with real money, and a confirmed
    /// purchase of that id (FinishBuy) starts or extends the unlimited period.
    /// </summary>
    public class UnlimEnergyBehaviour : MonoBehaviour {
        public string storeID;
        public UnlimEnergyType type = UnlimEnergyType.WEEK;

        private static readonly List<UnlimEnergyBehaviour> rows = new List<UnlimEnergyBehaviour>();

        void Awake() {
            rows.RemoveAll(row => row == null);
            rows.Add(this);
        }

        void OnDestroy() {
            rows.Remove(this);
        }

        public void Buy() {
            BillingController.instance.BuyItem(this.storeID);
        }

        /// <summary>
        /// Returns false when no unlimited energy row sells storeID.
        /// </summary>
        public static bool FinishBuy(string storeID) {
            UnlimEnergyBehaviour row = rows.FirstOrDefault(r => r != null && r.storeID == storeID);
            if (row == null) {
                return false;
            }
            Singleton<EnergyController>.Instance.OnBuyUnlimEnergy(row.type);
            return true;
        }
    }
}
