/*
 * Unlimited-energy state: an end date defaulting to MinValue and two flags.
 */
using System;

public class UnlimEnergyDataEntry {
    public DateTime finishDate = DateTime.MinValue;
    public bool isMaxUnlimNow;
    public bool needSave;
}
