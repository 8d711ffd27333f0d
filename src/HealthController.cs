/*
 * Keeps player health as a 0 to 1 fill on a circular bar, scaled by the upgrade panel's maximum,
 * so the absolute value is always the fraction times that maximum. On wake it loads the upgrade
 * level and the value saved under parameter id 800, or starts at full health, then runs a timer
 * that drains health while food is empty and otherwise restores a percentage of the maximum
 * depending on house, surface or underground. Every change goes through AddHealth, which caps at
 * the maximum, calls death at zero or below and makes the bar glow under ten percent. Save writes
 * the absolute value back under id 800 and saves the upgrade level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HealthController : Singleton<HealthController>, Healthable {
    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;

    public int[] FallDamageForCells;

    public DamageAnimation damageAnimation;
    private DBParametrData data;

    public float healthDecreaseFromSmallExplode = 100f;
    public float healthDecreaseFromBigExplode = 200f;
    public float healthDecreaseIfHungrey = 1f;
    public float hpPlusOnGround = 4f;
    public float hpPlusUnderGround = 1f;
    public float hpPlusInHouse = 8f;
    public float healthDecreaseForBoostFlyStop = 40f;

    public float frequency = 2f;

    public static float[] DAMAGE_FOR_FEARDIG = new float[] { 0, 9f, 10f, 13f, 15f, 19f, 23f, 28f, 35f };
    private const int HEALTH_U_KEY_ID = 4;

    public HealthController() {
        Singleton<HealthController>.Instance = this;
    }

    /// <summary>
    /// Absolute health; a fill of 0.5 with a maximum of 200 gives 100.
    /// </summary>
    public float _Value {
        get {
            return (this.Bar.Value*this.Upgrader.GetMaxValue());
        }
    }

    private void Awake() {
        if (this.Bar == null) {
            throw new NullReferenceException("Bar");
        }
        if (this.Upgrader == null) {
            throw new NullReferenceException("Upgrader");
        }
        SaveController saveController = Singleton<SaveController>.Instance;
        // The upgrade level has to load before SetHealth, which divides by GetMaxValue.
        this.Upgrader.Load(HEALTH_U_KEY_ID);
        DBParametrData savedData = Singleton<DBController>.Instance.GetParamData(800);
        if (savedData == null) {
            this.SetHealth(this.Upgrader.GetMaxValue(), true);
        } else {
            this.SetHealth(savedData.FloatValue, true);
        }
        base.StartCoroutine(this.HealthTimer());
    }

    private IEnumerator HealthTimer() {
        // With frequency 2 the timer ticks every 0.5 seconds and each per-second rate is halved,
        // so hpPlusOnGround 4 adds 2 percent of the maximum per tick.
        float waitTime = 1f / this.frequency;
        float hpLostIfHungry = this.healthDecreaseIfHungrey / this.frequency;
        float hpPlusOnGroundStep = this.hpPlusOnGround / this.frequency;
        float hpPlusUnderGroundStep = this.hpPlusUnderGround / this.frequency;
        float hpPlusInHouseStep = this.hpPlusInHouse / this.frequency;
        while (true) {
            yield return new WaitForSeconds(waitTime);
            if (Singleton<DeathContoller>.Instance.IsAlive) {
                // The first matching branch wins, so an empty food value blocks all regeneration;
                // hunger removes absolute points, the other branches add a percentage.
                if (Singleton<FoodController>.Instance.Value <= 0f) {
                    this.AddHealth(-hpLostIfHungry);
                } else if (Singleton<SleepController>.Instance.IsSleepingHouse) {
                    this.AddHealthPercent(hpPlusInHouseStep);
                } else if (Singleton<PlayerController>.Instance.transform.position.y > 0.8f) {
                    this.AddHealthPercent(hpPlusOnGroundStep);
                } else {
                    this.AddHealthPercent(hpPlusUnderGroundStep);
                }
            }
        }
    }

    public void Save() {
        // The record is fetched once and cached; a new one is added only if the database has none,
        // otherwise the existing one is updated.
        if (this.data == null) {
            this.data = Singleton<DBController>.Instance.GetParamData(800);
        }
        if (this.data == null) {
            this.data = new DBParametrData(800);
            this.data.FloatValue = this._Value;
            Singleton<DBController>.Instance.AddObject<DBParametrData>(this.data, false);
        } else {
            this.data.FloatValue = this._Value;
            Singleton<DBController>.Instance.UpdateParamData(this.data);
        }
        this.Upgrader.Save();
    }

    public void SetHealth(float value, bool instant) {
        // Converts the absolute value to a fraction of the current maximum without capping it
        // here.
        this.Bar.SetValue((value/this.Upgrader.GetMaxValue()), instant, false);
        this.Bar.Glow(this.Bar.Value < 0.1f);
        return;
    }

    public void AddHealthPercent(float value) {
        // A percentage of the current maximum; value 2 with a maximum of 150 adds 3 points.
        this.AddHealth((this.Upgrader.GetMaxValue()/100f)*value);
        return;
    }

    public void AddHealth(float value) {
        // Losses are dropped while sleeping or while any window is open; gains always apply.
        if (value < 0f) {
            if (Singleton<SleepController>.Instance.IsSleeping || InterfaceController.instance.IsAnyWindowsOpened()) {
                return;
            }
        }
        float newValue = this._Value + value;
        float maxValue = this.Upgrader.GetMaxValue();
        // Low only for a positive value under ten percent; zero or below goes to death instead.
        bool isLow = (newValue / maxValue < 0.1f) && (newValue > 0f);
        if (newValue <= 0f) {
            this.Bar.SetValue(0f, false, isLow);
            Singleton<DeathContoller>.Instance.Die();
        } else {
            // Capped at a full bar; 190 plus 20 with a maximum of 200 gives a fill of 1.
            this.Bar.SetValue(Mathf.Min(1f, newValue / maxValue), false, isLow);
        }
        this.Bar.Glow(this.Bar.Value < 0.1f);
        // Losses play the damage stat animation before the slow-dog check.
        if (value < 0f) {
            if ((Singleton<SleepController>.Instance != null && Singleton<SleepController>.Instance.IsSleeping)
                || (InterfaceController.instance != null && InterfaceController.instance.IsAnyWindowsOpened())) {
                return;
            }
            StatsController.instance.ShowDamageStatAnim();
        }
        if (SlowDogController.instance != null) {
            SlowDogController.instance.Check();
        }
    }

    /// <summary>
    /// An upgrade refills health to the new maximum.
    /// </summary>
    private void OnUpgradeHealth() {
        this.SetHealth(this.Upgrader.GetMaxValue(), true);
    }

    private void OnEnable() {
        // Subscribed while enabled and removed in OnDisable, so a disabled controller ignores
        // upgrades.
        this.Upgrader.OnUpgrade += new Action(this.OnUpgradeHealth);
        return;
    }

    private void OnDisable() {
        this.Upgrader.OnUpgrade -= new Action(this.OnUpgradeHealth);
        return;
    }

    public void NewSave() {
        this.Save();
        return;
    }

    /// <summary>
    /// Unlike Awake, this leaves health unchanged when no record is saved.
    /// </summary>
    public void Load() {
        this.Upgrader.Load(HEALTH_U_KEY_ID);
        this.data = Singleton<DBController>.Instance.GetParamData(800);
        if (this.data != null) {
            this.SetHealth(this.data.FloatValue, true);
        }
    }

    public bool IsUnderBoundaryValue() {
        // Inclusive at 0.1, while the glow uses strictly below 0.1.
        return this.Bar.Value <= 0.1f;
    }

    public void DamageForBoostFlyStop() {
        // A flat 40 points by default, applied only when the buff controller allows it.
        if (Singleton<BuffController>.Instance.CanDamageByStopFly()) {
            this.AddHealth(-this.healthDecreaseForBoostFlyStop);
        }
    }

    public static float GetDamageForFearDig(int depth) {
        // Each entry covers ten depth units, using the absolute depth; depth 25 gives index 2, 10
        // damage. Depths of 90 or more use the last entry.
        return HealthController.DAMAGE_FOR_FEARDIG[Mathf.Min(Mathf.Abs(depth)/10, HealthController.DAMAGE_FOR_FEARDIG.Length - 1)];
    }
}
