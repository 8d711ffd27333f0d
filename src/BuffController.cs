using System;
using System.Collections.Generic;

/// <summary>
/// Active temporary boosts, each running until a UTC end time (nothing in the game's code starts
/// one). With no boost the values are neutral: damage allowed, multipliers 1 and no extra energy minutes.
/// </summary>
public class BuffController : Singleton<BuffController> {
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
}
