using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Crystal balance, kept in memory and written under param id 250 like MoneyController's gold; the
/// time when the "crystals for an ad" slot opens is kept under 251.
/// </summary>
public class CrystalController : Singleton<CrystalController>, ICurrencyController {
    public const int CRYSTALS_PARAM_ID = 250;
    public const int AD_TIMER_PARAM_ID = 251;

    public List<Text> CrystalText = new List<Text>();
    public Transform FlyCrystalTarget;
    public Sprite Icon;
    public int DefaultValue = 0;
    /// <summary>
    /// Seconds between two "crystals for an ad" offers.
    /// </summary>
    public float adIntervalSeconds = 3600f;

    private DBParametrData data;
    private DBParametrData adData;

    public CrystalController() {
        Singleton<CrystalController>.Instance = this;
    }

    public int Crystals { get; private set; }

    protected override void Awake() {
        base.Awake();
        this.data = Singleton<DBController>.Instance.GetParamData(CRYSTALS_PARAM_ID);
        this.Crystals = this.data != null ? this.data.IntValue : this.DefaultValue;
        this.adData = Singleton<DBController>.Instance.GetParamData(AD_TIMER_PARAM_ID);
        if (this.adData == null) {
            this.adData = new DBParametrData(AD_TIMER_PARAM_ID);
            this.adData.DateTimeValue = DateTime.UtcNow.AddSeconds(this.adIntervalSeconds);
            this.adData.BoolValue = true;
        }
    }

    private void Start() {
        WriteValue(this.Crystals.ToString());
    }

    private void WriteValue(string value) {
        this.CrystalText.ForEach(t => t.text = value);
    }

    public void Save() {
        if (this.data == null) {
            this.data = new DBParametrData(CRYSTALS_PARAM_ID);
            this.data.IntValue = -1;
        }
        if (this.data.IntValue != this.Crystals) {
            this.data.IntValue = this.Crystals;
            Singleton<DBController>.Instance.AddObject(this.data, false);
        }
        // BoolValue marks an ad time that is not stored yet.
        if (this.adData.BoolValue) {
            this.adData.BoolValue = false;
            Singleton<DBController>.Instance.AddObject(this.adData, false);
        }
    }

    /// <summary>
    /// The balance never goes below zero; the counter on screen follows in one second.
    /// </summary>
    public void AddCrystals(int value) {
        StopAllCoroutines();
        int newValue = Math.Max(0, this.Crystals + value);
        StartCoroutine(CurrencyControllerEnumerator.Coroutine(this.Crystals, newValue, s => WriteValue(s)));
        this.Crystals = newValue;
    }

    public bool CanBuy(int value) {
        return this.Crystals >= value;
    }

    public void Buy(int value) {
        if (CanBuy(value)) {
            AddCrystals(-value);
        }
    }

    /// <summary>
    /// Time left until the "crystals for an ad" slot opens, zero once it is open.
    /// </summary>
    public TimeSpan GetCurrentADTimerSeconds() {
        TimeSpan left = this.adData.DateTimeValue - DateTime.UtcNow;
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    public bool CanShowDonatAD() {
        return GetCurrentADTimerSeconds() <= TimeSpan.Zero;
    }
}
