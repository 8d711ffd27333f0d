using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Active temporary boosts, each running until a UTC end time. With no boost the values are
/// neutral: damage allowed, multipliers 1 and no extra energy minutes. Saved under param id 1820.
/// </summary>
public class BuffController : Singleton<BuffController> {
    public const int PARAM_ID = 1820;

    public enum BuffTypes {
        StoneAndTntProtection,
        StopFlyProtection,
        Energy5Minutes,
        FoodSaver,
        TntDiscount,
        SellBonus,
        Light
    }

    public float energyMinutes = 5f;
    public float foodModify = 0.5f;
    public float tntPriceModify = 0.5f;
    public float sellGoldModify = 1.5f;
    public float lightModify = 1.5f;

    private Dictionary<BuffTypes, DateTime> ends = new Dictionary<BuffTypes, DateTime>();
    private DBParametrData data;

    protected override void Awake() {
        base.Awake();
        this.data = Singleton<DBController>.Instance.GetParamData(PARAM_ID);
        if (this.data == null || string.IsNullOrEmpty(this.data.StringValue)) {
            return;
        }
        foreach (string entry in this.data.StringValue.Split(';')) {
            string[] pair = entry.Split('=');
            BuffTypes type;
            long ticks;
            if (pair.Length == 2 && Enum.TryParse(pair[0], out type) && long.TryParse(pair[1], out ticks)) {
                this.ends[type] = new DateTime(ticks, DateTimeKind.Utc);
            }
        }
    }

    /// <summary>
    /// Starts a boost, or extends a running one, by seconds.
    /// </summary>
    public void ActivateBuff(BuffTypes type, float seconds) {
        DateTime from = IsActive(type) ? this.ends[type] : DateTime.UtcNow;
        this.ends[type] = from.AddSeconds(seconds);
        Save();
    }

    public bool IsActive(BuffTypes type) {
        DateTime end;
        return this.ends.TryGetValue(type, out end) && end > DateTime.UtcNow;
    }

    public bool CanDamageByStoneAndTnt() {
        return !IsActive(BuffTypes.StoneAndTntProtection);
    }

    public bool CanDamageByStopFly() {
        return !IsActive(BuffTypes.StopFlyProtection);
    }

    public bool CanPlayOn5MinuteMore() {
        return IsActive(BuffTypes.Energy5Minutes);
    }

    /// <summary>
    /// Minutes added to the time from full to empty energy.
    /// </summary>
    public float GetEnergyDegreeModify() {
        return IsActive(BuffTypes.Energy5Minutes) ? this.energyMinutes : 0f;
    }

    public float GetDogFoodDegrees() {
        return IsActive(BuffTypes.FoodSaver) ? this.foodModify : 1f;
    }

    public float GetTNTPriceModify() {
        return IsActive(BuffTypes.TntDiscount) ? this.tntPriceModify : 1f;
    }

    public float GetSellItemGoldModify() {
        return IsActive(BuffTypes.SellBonus) ? this.sellGoldModify : 1f;
    }

    public float GetDogLightModify() {
        return IsActive(BuffTypes.Light) ? this.lightModify : 1f;
    }

    /// <summary>
    /// Stored as soon as a boost changes; the save passes do not include boosts.
    /// </summary>
    private void Save() {
        if (this.data == null) {
            this.data = new DBParametrData(PARAM_ID);
        }
        this.data.StringValue = string.Join(";", this.ends.Select(p => p.Key + "=" + p.Value.Ticks));
        Singleton<DBController>.Instance.AddObject(this.data, false);
    }
}
