using System.Collections.Generic;
using System.Linq;
using Game.Purchase.Android;

/// <summary>
/// Owns the special offers: the current one is the first not yet bought. When the store reports an
/// offer's storeID, it delivers the crystals and the energy or wear; an unlimited energy row's
/// storeID goes to that row. Bought offers are saved under
/// param id 1720.
/// </summary>
public class ActionsController : Singleton<ActionsController> {
    public const int PARAM_ID = 1720;

    public ActionBehaviour[] actions;

    private DBParametrData data;
    private List<string> bought = new List<string>();
    private bool changed;

    protected override void Awake() {
        base.Awake();
        this.data = Singleton<DBController>.Instance.GetParamData(PARAM_ID);
        if (this.data != null && !string.IsNullOrEmpty(this.data.StringValue)) {
            this.bought = this.data.StringValue.Split(';').ToList();
        }
    }

    public ActionBehaviour GetCurrentAction() {
        if (this.actions == null) {
            return null;
        }
        return this.actions.FirstOrDefault(a => a != null && !this.bought.Contains(a.storeID));
    }

    /// <summary>
    /// Opens the shop popup on the current offer, if any is left.
    /// </summary>
    public void ShowAction() {
        ActionBehaviour action = GetCurrentAction();
        if (action != null) {
            InterfaceController.instance.UniversalAlertWindow.donatWindow.ShowAsAction(action);
        }
    }

    public WearBehaviour GetWearForAction() {
        ActionBehaviour action = GetCurrentAction();
        return action != null ? action.wear : null;
    }

    public void OnBuy(string storeID) {
        if (UnlimEnergyBehaviour.FinishBuy(storeID)) {
            return;
        }
        if (this.actions == null) {
            return;
        }
        ActionBehaviour action = this.actions.FirstOrDefault(a => a != null && a.storeID == storeID);
        if (action == null) {
            return;
        }
        Singleton<CrystalController>.Instance.AddCrystals(action.crystalsCount);
        if (action.isEnergy) {
            Singleton<EnergyController>.Instance.OnBuyUnlimEnergy(action.energyType);
        } else if (action.wear != null) {
            Singleton<WearController>.Instance.Buy(action.wear.guid);
        }
        if (!this.bought.Contains(storeID)) {
            this.bought.Add(storeID);
            this.changed = true;
        }
    }

    public void Save() {
        if (!this.changed) {
            return;
        }
        if (this.data == null) {
            this.data = new DBParametrData(PARAM_ID);
        }
        this.data.StringValue = string.Join(";", this.bought);
        Singleton<DBController>.Instance.AddObject(this.data, false);
        this.changed = false;
    }
}
