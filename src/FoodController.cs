/*
 * Keeps the dog's food as a circular bar whose fill is scaled by the upgrade panel's maximum.
 * While the dog is alive, it changes the bar twice per second according to the movement state, and
 * dig costs grow with depth. Every change goes through AddFood. It scales losses by a buff and
 * every amount by debugModify, ignores losses while windows are open, and can hold the bar at a
 * lower boundary. It also drives the glow, the low-food animation and the tutorial. The value and
 * its save time go to parameter record 700.
 */
using System;
using System.Collections;
using UnityEngine;

public class FoodController : Singleton<FoodController>
{
    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;
    public SleepController SleepController;
    const int FOOD_U_KEY_ID = 3;
    private DBParametrData data;

    public float debugModify;

    public FoodController()
    {
        Singleton<FoodController>.Instance = this;
    }

    public float Value
    {
        get
        {
            return Bar.Value * Upgrader.GetMaxValue();
        }
    }

    void Awake()
    {
        if (Bar == null)
            throw new NullReferenceException("Bar");

        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");
        
    }

    public DogBehaviour dogBehaviour;
    public DeathContoller deathContoller;

    public float boundaryValue = 0.05f; //минимальный процент мяса в котором может опуститься

    public float homeEatPrice = 100f; //энергия, восстанавливающаяся при нахождении дома

    /// <summary>
    /// Per-second rates for idle and run. GetValueForFoodLost divides them by frequency, so at 2 a
    /// run gives runK / 2 = 0.5 per tick.
    /// </summary>
    public float idleK = 0.7f;
    public float runK = 1f;
    public float digK = 2f;
    public float climbK = 1.5f;
    public float frequency = 2;

    /// <summary>
    /// The dig cost grows with depth, one entry per 10 units of depth. Example: a depth of 35 uses
    /// index 3, which is 3.6. A depth of 90 or more uses the last index.
    /// </summary>
    float[] foodDegreesByPosition = new float[] { 1.5f, 2, 2.7f, 3.6f, 4.7f, 6.3f, 8.4f, 11.2f, 15 };

    /// <summary>
    /// Loads upgrade key 3 first, so the maximum is known before the saved value from record 700 is
    /// scaled onto the bar. Without a record the bar starts full. FoodTimer then starts.
    /// </summary>
    void Start()
    {
        Upgrader.Load(FOOD_U_KEY_ID);
        var saveController = Singleton<SaveController>.Instance;
        var data = Singleton<DBController>.Instance.GetParamData(700);
        if (data != null)
        {
            SetFood(data.FloatValue, true);
        
        }
            else
        SetFood(Upgrader.GetMaxValue(), true);
        StartCoroutine(FoodTimer());
    }

    /// <summary>
    /// On resume, takes off the minutes away, capped at 1, when the saved value is not exactly 1.
    /// Example: 30 s away removes 0.5, and an hour removes 1. The amount then goes through
    /// AddFood's scaling and boundary hold.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            var saveController = Singleton<SaveController>.Instance;
            var data = Singleton<DBController>.Instance.GetParamData(700);
            if (data != null)
            {
                if (data.FloatValue == 1)
                    return;
                var timeSpan = DateTime.UtcNow - data.DateTimeValue;
                var value = Mathf.Min(1, ((float)timeSpan.TotalMinutes));
                AddFood(-value, false);
            }
        }
    }

    #region SaveLoad
    /// <summary>
    /// Record 700 is looked up or created once. It is then written on every call with the value and
    /// the UTC time that OnApplicationPause measures from.
    /// </summary>
    public void Save()
    {
        if (data == null)
            data = Singleton<DBController>.Instance.GetParamData(700);

        if (data == null)
        {
            data = new DBParametrData(700);          
        }
            data.FloatValue = Value;
            data.DateTimeValue = DateTime.UtcNow;
            Singleton<DBController>.Instance.AddObject(data);      
            
        

        Upgrader.Save();
    }
    #endregion

    public void SetFood(float value, bool instant)
    {
        Bar.SetValue(value / Upgrader.GetMaxValue(), instant, false);
        Bar.Glow(Bar.Value < 0.1f);
    }

    #region gameLogic
    /// <summary>
    /// With ignoreboundary false and the bar under boundaryValue, a loss is dropped and a gain is
    /// replaced by the boundary level. Example: with a maximum of 100, a boundary of 0.05, the bar
    /// at 0.03 and a gain of 1, the result is 5, not 4.
    /// </summary>
    public void AddFood(float value, bool ignoreboundary = true)
    {
        if (value<0 && InterfaceController.instance.IsAnyWindowsOpened())
            return;
        

        if (value < 0)
        {
            // Losses are scaled by the buff factor before debugModify scales any amount.
            value *= Singleton<BuffController>.Instance.GetDogFoodDegrees();
        }

        value *= debugModify;
        var current = Value;
        var maxValue = Upgrader.GetMaxValue();

        if (!ignoreboundary && Bar.Value < boundaryValue && value < 0)
            return;



        current += value;

        if ((current / Upgrader.GetMaxValue()) < 0.15f && IngameTutorial.GetKey(IngameTutorialTypes.FOOD) == IngameTutorialState.NOT_STARTED)
        {
            
            IngameTutorial.StartTutorial(IngameTutorialTypes.FOOD);
        }

        if (!ignoreboundary && Bar.Value < boundaryValue)
            current = boundaryValue * maxValue;

        // Hide, glow and the low-food animation all use 25%. Hide also needs food left and a dog
        // that is awake.
        var hide  = (current / maxValue) < 0.25f && current > 0
        && Singleton<SleepController>.Instance != null && Singleton<SleepController>.Instance.IsSleeping == false;
        
        Bar.Glow(current / maxValue < 0.25f);

        if (current / maxValue < 0.25f)
            StatsController.instance.ShowFoodAnim();

        if (current < 0)
        {
            Bar.SetValue(0, hide);
        }
        else
        {
            // Gains are capped at a full bar.
            Bar.SetValue(Mathf.Min(1, current / maxValue), false, hide);
        }

        if (SlowDogController.instance != null)
        {
            SlowDogController.instance.Check();
        }
    }

    /// <summary>
    /// Ticks every 1/frequency s while the dog is alive. The boundary hold applies only while the
    /// dog sleeps in the house.
    /// </summary>
    IEnumerator FoodTimer()
    {
        float waitTime = 1 / frequency;
        while (true)
        {
            if (deathContoller.IsAlive)
                AddFood(GetValueForFoodLost(), !(SleepController.IsSleeping && SleepController.IsSleepingHouse));
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Sleeping gives 0. Dig and climb give negative amounts, while run and idle give positive
    /// ones, with run scaled by 0.6 when the dog is slowed. Climb uses the dog's own value times
    /// 0.25, not divided by frequency.
    /// </summary>
    float GetValueForFoodLost()
    {
        if (SleepController.IsSleeping)
            return 0;
        switch (dogBehaviour.state)
        {
            case MovementState.Dig:
                return -(GetDigK() / frequency);
            case MovementState.Run:
                if (SlowDogController.IsSlowDog())
                    return (runK * 0.6f) / frequency;
                return runK / frequency;
            case MovementState.Climb:
                return -(dogBehaviour.GetClimbFood()*0.25f);
            default:
                return (idleK) / frequency;
        }
    }

    /// <summary>
    /// Uses the depth of the dig target when there is one, else the dog's own depth. |y| / 10 picks
    /// the entry, clamped to the last one. Example: y −47 gives index 4, which is 4.7.
    /// </summary>
    float GetDigK()
    {
        if (dogBehaviour._digObject != null)
            return Mathf.Max(1, foodDegreesByPosition[Mathf.Min((int)(Mathf.Abs(dogBehaviour._digObject.Position.y) / 10), foodDegreesByPosition.Length - 1)]);
        else
            return Mathf.Max(1, foodDegreesByPosition[Mathf.Min((int)(Mathf.Abs((dogBehaviour.transform.position.y)) / 10), foodDegreesByPosition.Length - 1)]);
    }
    #endregion

    #region events
    private void OnUpgradeFood()
    {
        SetFood(Upgrader.GetMaxValue(), true);
    }
    #endregion

    #region EnableDisable
    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeFood;
    }

    void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeFood;
    }
    #endregion

    #region Siaqod
      public void NewSave()
    {
        Save();

    }

    

    /// <summary>
    /// Unlike Start, this keeps the current bar when record 700 is missing.
    /// </summary>
    public void Load()
    {
        Upgrader.Load(FOOD_U_KEY_ID);
        data = Singleton<DBController>.Instance.GetParamData(700);
        if (data != null)
            SetFood(data.FloatValue, true);
    }

    // Очень грязный фикс для проверки ниже 10% и ниже 0%
    public bool IsUnderBoundaryValue(bool forSlowDog)
    {
        // EnergyController.GetSecondsForTimer passes true, so only an empty bar counts there.
        if (forSlowDog)
            return Bar.Value <= 0;
        return Bar.Value <= 0.1f;
    }

    #endregion

    #region Siaqod
    [Serializable]
    private class SerializedFood
    {
        [SerializeField]
        public float Value = 1;
        [SerializeField]
        public DateTime SaveTime = DateTime.UtcNow;
    }
    #endregion
}
