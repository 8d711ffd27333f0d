using UnityEngine;

namespace Game.Purchase.Android {
    /// <summary>
    /// One special offer bought with real money: crystals plus unlimited energy or a wear item.
    /// </summary>
    public class ActionBehaviour : MonoBehaviour {
        public string storeID;
        public int crystalsCount;
        public bool isEnergy;
        public UnlimEnergyType energyType = UnlimEnergyType.WEEK;
        public WearBehaviour wear;
    }
}
