using System;

/// <summary>
/// Price tag of an item: Gold goes through MoneyController, Crystal through CrystalController, and
/// Real through the store. puttingInSlot items need a free bag slot.
/// </summary>
[Serializable]
public class BuyAbleItem {
    public enum CurrencyType {
        Gold,
        Crystal,
        Real
    }

    public CurrencyType Currency;
    public int Cost;
    public bool puttingInSlot;
    /// <summary>
    /// Localisation key; {0} takes the item's amount.
    /// </summary>
    public string description;
}
