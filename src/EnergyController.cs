/*
 * Keeps the dog's energy as a circular bar whose fill is scaled by the upgrade panel's maximum,
 * and changes it twice per second in a coroutine: sleeping regenerates, digging and waking states
 * drain. Every change goes through AddEnergy. It skips all changes while a comic shows and skips
 * losses during unlimited energy, open windows or loading. It clamps gains to the maximum and
 * forces a blocked sleep at zero, which the dog's next movement state change ends. The value and
 * its save time go to parameter record 600, and the unlimited-energy state goes to record 4400.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnergyController : Singleton<EnergyController>
{
    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;
    public SleepController sleepController;
    public DogBehaviour dogBehaviour;

    private DBParametrData unlimData;
    private DBParametrData data;

    public SleepTimer timer;

    public EnergyController()
    {
        Singleton<EnergyController>.Instance = this;
    }



    /// <summary>
    /// A pending amount that Awake and the start of EnergyTimer each apply once and then reset to
    /// 0.
    /// </summary>
    public float AddEnergyInNextTimerIteration;

    const int ENERGY_U_KEY_ID = 2;

    public float lostEnergyPerSecond = 0.01f;
    public float lostEnergyDigPerSecond = 1f;
    /// <summary>
    /// 21600 s is six hours. RES_IN_SEC spreads 15 units over it, about 0.000694 per second, or
    /// 0.000347 per half-second tick.
    /// </summary>
    static float FULL_RES_TIME = 21600f;
    public static float RES_IN_SEC = 15 / FULL_RES_TIME; // эта переменная - сколько восстанавливаем энергии в секунду?
    /// <summary>
    /// Ticks per second. EnergyTimer waits 1/frequency s and divides each per-second rate by this
    /// value, so at 2 a 0.01/s drain is 0.005 per tick.
    /// </summary>
    public float frequency = 2;
    public bool loaded = false;
    public DeathContoller deathController;
    /// <summary>
    /// Threshold as a share of the bar, where 0.1 is 10%. At or below it IsBlocked is true, and
    /// AddEnergy does not stop a blocked sleep.
    /// </summary>
    public float _boundaryValue = 0.1f;
    public bool IsUnderBoundaryValue()
    {
        return Bar.Value <= _boundaryValue;
    }



    /// <summary>
    /// Absolute energy is the bar fill times the current upgrade maximum, e.g. 0.4 × 50 = 20.
    /// </summary>
    public float Value
    {
        get
        {
            return Bar.Value * Upgrader.GetMaxValue();
        }
    }

    /// <summary>
    /// Restores the unlimited-energy state from record 4400 before any tick runs. It then restores
    /// the saved energy from record 600, or a full bar when there is no record. The record goes
    /// into a local variable, so the data field stays null and Save fetches the record itself.
    /// </summary>
    void Awake()
    {
        if (Bar == null)
            throw new NullReferenceException("Bar");

        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");

        Upgrader.Load(ENERGY_U_KEY_ID);
        
        var data = Singleton<DBController>.Instance.GetParamData(600);
        unlimData = Singleton<DBController>.Instance.GetParamData(4400);

        if (unlimData != null)
        {
            unlimEnergyDataEntry.finishDate = unlimData.DateTimeValue;
            unlimEnergyDataEntry.isMaxUnlimNow = unlimData.BoolValue;
        }

        if (data == null)
        {
            SetEnergy(
                Upgrader.GetMaxValue(), true);
            StartCoroutine(EnergyTimer());
            loaded = true;
            return;
        }

        var timeSpan = DateTime.UtcNow - data.DateTimeValue;
        var value = data.FloatValue;

        SetEnergy(value, true);
        StartCoroutine(EnergyTimer());

        if (AddEnergyInNextTimerIteration != 0)
        {
            AddEnergy(AddEnergyInNextTimerIteration, false);
            AddEnergyInNextTimerIteration = 0;
        }
        loaded = true;
    }

    IEnumerator EnergyTimer()
    {
        // With frequency 2, each tick waits 0.5 s and drains lostEnergyPerSecond / 2.
        float waitTime = 1 / frequency;
        float energyLost = lostEnergyPerSecond / frequency;

        if (AddEnergyInNextTimerIteration != 0)
        {
            AddEnergy(AddEnergyInNextTimerIteration, false);
            AddEnergyInNextTimerIteration = 0;
        }

        while (true)
        {
            if (deathController.IsAlive)
            {
                // Every sleeping branch gives the same regeneration rate. Digging drains at
                // lostEnergyDigPerSecond, and every other state at lostEnergyPerSecond, 0.6 of it when slowed.
                var value =
                    sleepController.IsSleeping ?
                    sleepController.IsSleepingHouse ? 
                    RES_IN_SEC / frequency : Singleton<PlayerController>.Instance.transform.position.y > 0.8 ?
                    RES_IN_SEC / frequency : RES_IN_SEC / frequency : dogBehaviour.state == MovementState.Dig ? -(lostEnergyDigPerSecond / frequency) : SlowDogController.IsSlowDog() ? -energyLost * 0.6f : -energyLost;

                // The sleep timer gets the seconds until full: the missing amount divided by the
                // per-second rate. Example: 5 units missing at about 0.000694/s gives 7200 s.
                if (sleepController.IsSleeping)
                {
                    timer.UpdateTimer((Upgrader.GetMaxValue() - Value) / (value * frequency));
                }

                // The buff stretches the time from full to empty by GetEnergyDegreeModify()
                // minutes and recomputes the drain. Example: a maximum of 100 at 0.01/s empties in
                // 10000 s. A modifier of 5 gives 10300 s and a per-tick drain of 100 / 10300 / 2 ≈
                // 0.00485.
                if (value < 0 && Singleton<BuffController>.Instance.CanPlayOn5MinuteMore())
                {
                    var secondsToEmpty = Upgrader.GetMaxValue() / (value * frequency);
                    secondsToEmpty = Mathf.Abs(secondsToEmpty);
                    var boostedSecondsToEmpty = secondsToEmpty + Singleton<BuffController>.Instance.GetEnergyDegreeModify() * 60; //мне нужно время из фула до 0 так, чтобы временной буст влил +5 минут мне в это время
                    value = -((Upgrader.GetMaxValue() / boostedSecondsToEmpty)) / frequency;
                }
                // testEnergymodify scales every tick, and at 1 it leaves the amount unchanged.
                AddEnergy(value * testEnergymodify, false);
            }
            yield return new WaitForSeconds(waitTime);
        }
    }

    public float GetSecondsForTimer()
    {
        var energyLost = lostEnergyPerSecond / frequency;
        // This mirrors the per-tick rate in EnergyTimer, with its 0.6 drain factor when any stat is
        // under its boundary.
        var energyPerTick =
             sleepController.IsSleeping ?
             sleepController.IsSleepingHouse ?
             RES_IN_SEC / frequency : Singleton<PlayerController>.Instance.transform.position.y > 0.8 ?
             RES_IN_SEC / frequency : RES_IN_SEC / frequency : dogBehaviour.state == MovementState.Dig ? -(lostEnergyDigPerSecond / frequency) : (IsUnderBoundaryValue() || Singleton<FoodController>.Instance.IsUnderBoundaryValue(true) || Singleton<HealthController>.Instance.IsUnderBoundaryValue()) ? -energyLost * 0.6f : -energyLost;

        // The result is negative whenever the state drains, because the rate is then negative, and
        // zero when the bar is full.
        return (Upgrader.GetMaxValue() - Value) / (energyPerTick * frequency);
    }

    /// <summary>
    /// Looks up records 600 and 4400 only when not cached. A missing 4400 is created and flagged,
    /// so the unlimited state is written the first time. That record is written only when flagged.
    /// Energy is written on every call, as a new record or an update, with the UTC time that Load
    /// measures the time away from.
    /// </summary>
    public void Save()
    {
        if (data == null)
            data = Singleton<DBController>.Instance.GetParamData(600);

        if (unlimData == null)
        {
            unlimData = Singleton<DBController>.Instance.GetParamData(4400);
        }

        if (unlimData == null)
        {
            unlimData = new DBParametrData(4400);
            unlimEnergyDataEntry.needSave = true;
        }

        if (unlimEnergyDataEntry.needSave)
        {
            unlimEnergyDataEntry.needSave = false;
            unlimData.BoolValue = unlimEnergyDataEntry.isMaxUnlimNow;
            unlimData.DateTimeValue = unlimEnergyDataEntry.finishDate;
            Singleton<DBController>.Instance.AddObject(unlimData);
        }

        if (data == null)
        {
            data = new DBParametrData(600);
            data.FloatValue = Value;
            data.DateTimeValue = DateTime.UtcNow;
            Singleton<DBController>.Instance.AddObject(data);
        }
        else
        {	
            data.FloatValue = Value;
            data.DateTimeValue = DateTime.UtcNow;
            Singleton<DBController>.Instance.UpdateParamData(data);
        }

        Upgrader.Save();
    }

    /// <summary>
    /// Takes an absolute amount and divides it by the maximum. The bar glows when its fill is under
    /// 10%.
    /// </summary>
    public void SetEnergy(float value, bool instant)
    {
        Bar.SetValue(value / Upgrader.GetMaxValue(), instant);
        Bar.Glow(Bar.Value < 0.1f);
    }

    /// <summary>
    /// The permanent flag wins. Otherwise unlimited energy lasts while finishDate, in UTC, is in
    /// the future.
    /// </summary>
    bool IsUnlimNow()
    {
        return unlimEnergyDataEntry.isMaxUnlimNow || unlimEnergyDataEntry.finishDate > DateTime.UtcNow;
    }

    public void AddEnergy(float value, bool moreThenLimit)
    {
        // Unlimited energy, loading and open windows block only losses. An active comic blocks
        // every change.
        if (value<0 && IsUnlimNow())
        {
            return;
        }

        if (ComicsController.instance != null && ComicsController.instance.IsComicsActive())
            return;

        if (LoadingScreen.IS_LOADING_NOW && value < 0)
            return;

        if (value < 0 && InterfaceController.instance.IsAnyWindowsOpened())
            return;

        var currentValue = Value;
        var beforeAddingValue = Value;
        var maxValue = Upgrader.GetMaxValue();
        // Example: with a maximum of 100, a current value of 95 and a gain of 10, the gain is cut
        // to 5. Losses are not clamped here, and the branch below pins the bar to 0.
        if (!moreThenLimit && (currentValue + value) > Upgrader.GetMaxValue() && value>0)
            value = maxValue - currentValue;

        currentValue += value;

        if ((currentValue / Upgrader.GetMaxValue()) < 0.15f && IngameTutorial.GetKey(IngameTutorialTypes.SLEEP) == IngameTutorialState.NOT_STARTED)
        {
            IngameTutorial.StartTutorial(IngameTutorialTypes.SLEEP);
        }

        // Glow and hide follow the same rule: under 10%, still above 0, and losing energy.
        var hide = currentValue / maxValue < 0.1f && currentValue > 0 && value < 0;

        Bar.Glow(currentValue / maxValue < 0.1f && currentValue > 0 && value < 0);
        if (currentValue <= 0)
        {
            // Removing the handler before adding it keeps exactly one subscription, even when
            // energy stays at 0 for many ticks in a row.
            dogBehaviour.OnStateChange -= OnStateChange;
            dogBehaviour.OnStateChange += OnStateChange;
            Bar.SetValue(0, true);
            Singleton<SleepController>.Instance.StartBlockedSleep();
        }
        else
        {
            Bar.SetValue(currentValue / maxValue, false, hide);
        }
        
        // Blocked sleep ends once energy climbs back above the boundary.
        if (sleepController.IsSleepingBlocked() && !IsUnderBoundaryValue())
            sleepController.StopBlockedSleep();

        SlowDogController.instance.Check();
    }

    public bool IsBlocked()
    {
        return IsUnderBoundaryValue();
    }

    

    /// <summary>
    /// Runs once, because it unsubscribes itself. The first movement state change after energy hit
    /// zero ends blocked sleep, wakes the dog, hides the sleep timer and plays the wake sound.
    /// </summary>
    public void OnStateChange(MovementState state)
    {
        DogBehaviour.instance.OnStateChange -= OnStateChange;
        sleepController.StopBlockedSleep();
        sleepController.IsSleeping = false;
        timer.gameObject.SetActive(false);
        SoundsController.instance.PlaySoundSecondary(AudioTypes.SLEEP_OUT);
    }

    /// <summary>
    /// An upgrade refills the bar to the new maximum.
    /// </summary>
    private void OnUpgradeEnergy()
    {
        SetEnergy(Upgrader.GetMaxValue(), true);
    }

    

    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeEnergy;
    }

    /// <summary>
    /// Stopping coroutines ends EnergyTimer, and OnEnable does not restart it; only Awake starts
    /// it.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        Upgrader.OnUpgrade -= OnUpgradeEnergy;
    }

    public void Load()
    {
        var data = Singleton<DBController>.Instance.GetParamData(600);
        if (data != null)
        {
            var timeSpan = DateTime.UtcNow - data.DateTimeValue;
            // This adds one unit per minute away to the saved value, capped at the maximum, and
            // moves the current value to that total.
            var value = Mathf.Min(Upgrader.GetMaxValue(), ((float)timeSpan.TotalSeconds) / 60 + data.FloatValue);
            // Example: a saved 40, 30 minutes away and a maximum of 100 give min(100, 30 + 40) =
            // 70, so AddEnergy adds 70 − Value. A negative difference still has to pass
            // AddEnergy's loss guards.
            AddEnergy(value - Value, false);
        }
    }

    public float GetHavenoEnergy()
    {
        return Upgrader.GetMaxValue() - Value;
    }

    public float GetPercentValue()
    {
        return (Value / Upgrader.GetMaxValue()) * 100;
    }

    public float testEnergymodify = 1;

    //unlim energy job

    UnlimEnergyDataEntry unlimEnergyDataEntry = new UnlimEnergyDataEntry();

    /// <summary>
    /// While unlimited energy is active, WEEK and MONTH extend from the current finish date, so the
    /// time stacks: 3 days left plus a week leaves 10. Otherwise they count from now. MAX sets the
    /// permanent flag in both cases. needSave makes the next Save write record 4400, and the bar
    /// then refills to the maximum.
    /// </summary>
    public void OnBuyUnlimEnergy(UnlimEnergyType type)
    {
        if (IsUnlimNow())
        {
            switch (type)
            {
                case UnlimEnergyType.WEEK:
                    {
                        unlimEnergyDataEntry.finishDate = unlimEnergyDataEntry.finishDate.AddDays(7);
                    }
                    break;

                case UnlimEnergyType.MONTH:
                    {
                        unlimEnergyDataEntry.finishDate = unlimEnergyDataEntry.finishDate.AddMonths(1);
                    }
                    break;

                case UnlimEnergyType.MAX:
                    {
                        unlimEnergyDataEntry.isMaxUnlimNow = true;
                    }
                    break;
            }
            unlimEnergyDataEntry.needSave = true;
        }
        else
        {
            switch (type)
            {
                case UnlimEnergyType.WEEK:
                    {
                        unlimEnergyDataEntry.finishDate = DateTime.UtcNow.AddDays(7);
                    }
                    break;

                case UnlimEnergyType.MONTH:
                    {
                        unlimEnergyDataEntry.finishDate = DateTime.UtcNow.AddMonths(1);
                    }
                    break;

                case UnlimEnergyType.MAX:
                    {
                        unlimEnergyDataEntry.isMaxUnlimNow = true;
                    }
                    break;
            }
            unlimEnergyDataEntry.needSave = true;
        }

        SetEnergy(Upgrader.GetMaxValue(), false);
    }

    /// <summary>
    /// The offer shows only while energy is not unlimited and the bar is under 25%.
    /// </summary>
    public bool CanShowUnlimEnergyButton()
    {
        return !IsUnlimNow() && (Value / Upgrader.GetMaxValue()) < 0.25f;
    }
}
