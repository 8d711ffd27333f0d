/*
 * Runs the dog's death and revival cycle. Die and FinishDie mark the dog dead and set a revival
 * time RES_TIME seconds ahead. A coroutine then counts the remaining seconds down on a label. When
 * it reaches zero, or the player pays through InstantRessurect, Revive runs, the player is spawned
 * and 800 health is added. The dead flag, the paid-revival counter, the revival time and the death
 * time are kept in parameter records 500, 300 and 400. NewSave writes them, and Load reads them
 * from Awake and restarts an unfinished countdown. Record 3000 marks the free revival as used.
 */
using System;
using System.Collections;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class DeathContoller : Singleton<DeathContoller>
{
    /// <summary>
    /// Registers this object as the singleton instance when it is constructed, which happens before
    /// Awake runs.
    /// </summary>
    public DeathContoller()
    { 
        Singleton<DeathContoller>.Instance = this; 
    }
    
    /// <summary>
    /// The free revival stays available until a record 3000 exists. Awake loads that record, and
    /// InstantRessurect creates it the first time the free revival is spent.
    /// </summary>
    bool RestIsFree()
    {
        return respData == null;
    }

    public const int FREE_LEFT_SECONDS = 300; // 5 минут бесплатно
    /// <summary>
    /// Load and StartDeathCoroutine take the countdown from the stored times, so a full wait is
    /// 10800 s. GetPrice scales the tier price by the share of that wait still left.
    /// </summary>
    public const int RES_TIME = 10800; // 3 часа на восстановление

    public Vector2 CameraPosition;

    public Text TimeText;
    public Text respCost;
    public KennelSticker Button;
    public KennelSticker timerResp;
    public HealScreenController healScreen;
    public DogAnimator dogAnimator;
    int leftTime = 0; // Сколько секунд до восстановления, при 0 восстановить
    int totalTime = 0; // Сколько секунд было для восстановления, запишется при смерти собаки 
    DateTime ResTime;
    DateTime DeathTime;
    /// <summary>
    /// This is record 3000, and null means the free revival is unused. NewSave writes it whenever
    /// it is present.
    /// </summary>
    DBParametrData respData;

    /// <summary>
    /// Crystal price for a full wait at each tier, indexed by the paid-revival count in record 500.
    /// Counts past the end of the array use 12.
    /// </summary>
    public int[] RevivePrice;

    /// <summary>
    /// Awake shows this on the cost label, and the first UpdateUI call overwrites it.
    /// </summary>
    public int respCrystalPrice = 1;

    /// <summary>
    /// The IsAlive setter raises this once for each change from alive to dead.
    /// </summary>
    public static Action onDeath;

    /// <summary>
    /// Record 3000 is read before Load, so RestIsFree already answers correctly when Load restarts
    /// a countdown and UpdateUI prices it.
    /// </summary>
    void Awake()
    {
        if (TimeText == null) throw new NullReferenceException("TimeText");
        respData = Singleton<DBController>.Instance.GetParamData(3000);
        respCost.text = respCrystalPrice.ToString();
        Load();
    }

    /// <summary>
    /// Starts true, so when Load first sets IsAlive from a saved dead flag, the change counts as a
    /// death and the setter's side effects fire.
    /// </summary>
    bool _isAlive = true;

    public MultipleTrigger kennelTrigger;
    public bool IsAlive
    {
        get
        {
            return _isAlive;
        }
        // The death side effects, onDeath included, run only when a live dog is set dead, so Die
        // and FinishDie, which both set it, tell subscribers once.
        protected set
        {
            bool wasAlive = _isAlive;
            _isAlive = value;
            if (!value && wasAlive)
            {
                // Clearing the flag on a new death lets OnApplicationPause start a fresh countdown
                // on resume.
                waitCoroutine = false;
                if (IngameTutorial.instance != null)
                    IngameTutorial.instance.OnDeath();

                if (kennelTrigger.isShowed)
                    kennelTrigger.Hide();

                if (onDeath != null)
                    onDeath();
            }
        }
    }

    private int GetCurrentCrystalReviveCount()
    {
        return isDeathData.IntValue;
    }


    /// <summary>
    /// Prices a revival in proportion to the seconds still to wait. Example: a tier price of 6 with
    /// 5400 s left gives 6 × 5400 / 10800 = 3 crystals. With 1000 s left it gives 0.56, which
    /// rounds up to 1. The tier is chosen by the paid-revival count, so each paid revival moves the
    /// next one along RevivePrice.
    /// </summary>
    int GetPrice(float time)
    {
        int perfectPrice = 0;
        
        if (isDeathData.IntValue >= RevivePrice.Length)
        {
            perfectPrice = 12;
        }
        else
        {
            perfectPrice = RevivePrice[isDeathData.IntValue];
        }
        
        // time is a float, so partial crystals are kept until CeilToInt rounds the result up.
        var realPrice = (perfectPrice * time) / RES_TIME;
        int roundedPrice = Mathf.CeilToInt(realPrice);

        if (roundedPrice >= realPrice)
            return roundedPrice;
        else
            return roundedPrice + 1;
    }
    

    /// <summary>
    /// First half of a death, and it does nothing when the dog is already dead. It stops the dog
    /// with the Death reason, flips IsAlive (which fires onDeath) and stamps DeathTime. It sets no
    /// revival time, because FinishDie does that.
    /// </summary>
    public void Die()
    {
        if (!IsAlive)
            return;
        VegetableAutoSleepController.instance.RegisterAction(false);
        DogBehaviour.instance.StopDog(DogStopReason.Death, DogBehaviour.instance.InAir());

        IsAlive = false;
        DeathTime = DateTime.UtcNow;

        if (EnemiesController.Instance != null)
        {
            EnemiesController.Instance.OnDogDeath();
        }
    }

    /// <summary>
    /// Second half of a death, which also works on its own. It wakes a sleeping dog, plays the
    /// death animation, hides the player, sets the revival time, spawns the bag contents and plays
    /// one of two death sounds. Its IsAlive = false fires onDeath only when Die has not already
    /// run.
    /// </summary>
    public void FinishDie()
    {
        // Waking the dog first raises the wake-up event and hides the top and bottom panels before
        // the death visuals start.
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            Singleton<SleepController>.Instance.IsSleeping = false;
            Singleton<SleepController>.Instance.InvokeWakeUpEvent();

            InterfaceController.instance.TopPanelShow(false);
            InterfaceController.instance.DownPanelShow(false);
        }

        Singleton<LightController>.Instance.sleeplightGO.SetActive(true);

        if (Singleton<AutoEatController>.Instance != null)
        {
            Singleton<AutoEatController>.Instance.OnDeath();
        }

        dogAnimator.ShowAnimation(DogAnimations.Death, false);

        if (Singleton<InventoryItemsController>.Instance.itemPanelController.IsOpened())
        {
            Singleton<InventoryItemsController>.Instance.itemPanelController.Close(true);
        }

        Singleton<PlayerController>.Instance.Hide();
        // This also resets DeathTime, so the countdown total is measured from here and not from
        // Die.
        SetDeathTime();

        IsAlive = false;
        Singleton<LightController>.Instance.StartDieLight();
        Singleton<BagController>.Instance.SpawnAllBag();
        SoundsController.instance.StopIdle();

        // Random.Range with int bounds leaves out the upper bound, so i is 0 or 1, an even pick
        // between the two sounds.
        int i = UnityEngine.Random.Range(0, 2);

        SoundsController.instance.PlaySound(i == 0 ? AudioTypes.DEAD_SCREAMING : AudioTypes.DEAD_CRYING);
        InterfaceController.instance.SetActiveBackGroundElements(false);
    }

    private void SetDeathTime()
    {
        SetDeathTime(DateTime.UtcNow.AddSeconds(RES_TIME), DateTime.UtcNow);
    }

    private void SetDeathTime(DateTime res, DateTime death)
    {
        ResTime = res;
        DeathTime = death;
    }

    /// <summary>
    /// Localized label shown in the cost field whenever the revival is free. Start loads it.
    /// </summary>
    string freeText;

    void Start()
    {
        freeText = LanguageManager.Instance.GetTextValue("UI.Sticker6");

        if (!IsAlive)
        {
            InterfaceController.instance.SetActiveBackGroundElements(false);

        }
    }

    /// <summary>
    /// Takes both counts from the stored times. Example: a death stamped 10800 s before ResTime,
    /// with 3600 s already passed, gives a total of 10800 and 7200 left. If the due time has
    /// already passed, the left count is negative. WaitCoroutine clamps it to 0 and revives at
    /// once.
    /// </summary>
    public void StartDeathCoroutine()
    {
        float timeForWaitSeconds = (float)(ResTime - DeathTime).TotalSeconds;
        float FromResSeconds = (float)((ResTime - DateTime.UtcNow).TotalSeconds);
        StartCoroutine(WaitCoroutine(Mathf.RoundToInt(FromResSeconds), Mathf.RoundToInt(timeForWaitSeconds), false));
    }

    /// <summary>
    /// Acts only while the dog is dead. On resume it rebuilds the label from the wall clock and
    /// restarts the countdown if it has stopped. On pause it schedules a push notification.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (IsAlive)
                return;

            float timeForWaitSeconds = (float)(ResTime - DeathTime).TotalSeconds;
            float FromResSeconds = (float)((ResTime - DateTime.UtcNow).TotalSeconds);
                UpdateUIForce(Mathf.RoundToInt(FromResSeconds), Mathf.RoundToInt(timeForWaitSeconds));

            // A dog below y 0 ends the death light and goes to the kennel. DieToKennel also stops
            // the countdown and clears waitCoroutine, so the code below restarts it.
            if (DogBehaviour.instance.transform.position.y < 0)
            {
                Singleton<LightController>.Instance.StopDieLight();
                DieToKennel();
            }

            // A countdown that is still running keeps its own count. Only a stopped one is
            // restarted, and it passes force true to the heal screen.
            if (waitCoroutine)
                return;
            StopAllCoroutines();
            StartCoroutine(WaitCoroutine(Mathf.RoundToInt(FromResSeconds), Mathf.RoundToInt(timeForWaitSeconds), true));
        }
        else
        {
            if (IsAlive)
                return;

            float FromResSeconds = (float)((ResTime - DateTime.UtcNow).TotalSeconds);

            // 60 * 15 is 900 s, so waits of that length or shorter get no push.
            if (FromResSeconds > (60 * 15))
                PushNotifyController.instance.SendDeathPush((long)FromResSeconds);
        }
    }

    /// <summary>
    /// Applies the same clamping as WaitCoroutine without starting a countdown. A negative left
    /// becomes 0, and a total of 0 falls back to left.
    /// </summary>
    void UpdateUIForce(int left, int total)
    {
        leftTime = left > 0 ? left : 0;
        totalTime = total == 0 ? left : total;
        UpdateUI();
    }

    /// <summary>
    /// Shows the button, timer and heal screen only when the button is not already active, so a
    /// restart does not show them again. It then counts down and revives. With left at 0 or below,
    /// the loop never runs and the revival happens inside the StartCoroutine call.
    /// </summary>
    IEnumerator WaitCoroutine(int left, int total, bool force)
    {
        waitCoroutine = true;

        bool buttonIsEnable = Button.gameObject.activeInHierarchy;
        if (!buttonIsEnable)
        {
            timerResp.Show();
            Button.Show();
            healScreen.Show(force);
        }
        leftTime = left > 0 ? left : 0;
        totalTime = total == 0 ? left : total;
        UpdateUI();
        while (leftTime > 0)
        {
            // WaitForSeconds runs on scaled game time and does not move while the app is paused,
            // which is why OnApplicationPause recomputes leftTime from the clock.
            yield return new WaitForSeconds(1);
            leftTime--;
            UpdateUI();
        }
        Revive();
        Button.Hide();
        timerResp.Hide();
        healScreen.Hide(false);
        Singleton<PlayerController>.Instance.Spawn();

        if (DogBehaviour.instance != null)
            DogBehaviour.instance.dogAnimator.FixEars(DogAnimations.Idle);

        if (Singleton<HealthController>.Instance != null)
        {
            Singleton<HealthController>.Instance.AddHealth(800);
        }

        waitCoroutine = false;
    }

    /// <summary>
    /// Does nothing while the blink is already playing, so repeated calls do not restart it.
    /// </summary>
    public void Blink()
    {
        if (Button.animation.isPlaying)
            return;

        Button.animation.Play("RespButtonBlink");
    }


    /// <summary>
    /// Formats leftTime and drops zero hours and minutes. 3725 s gives h 1, min 62 % 60 = 2 and sec
    /// 5, shown as "1:02:05". 125 s gives "02:05", and 45 s gives "45".
    /// </summary>
    void UpdateUI()
    {
        TimeSpan time = new TimeSpan(0, 0, leftTime);

        float sec = (float)time.TotalSeconds;
        if (sec < 0) sec = 0;
        int min = (int)(sec / 60);
        if (min != 0)
            sec = sec % 60;
        int h = min / 60;
        if (h != 0)
            min = min % 60;

        string sec_str = sec.ToString();
        string min_str = min.ToString();

        if (sec_str.Length < 2) sec_str = "0" + sec_str;
        if (min_str.Length < 2) min_str = "0" + min;

        // The price shows only while more than FREE_LEFT_SECONDS remain and the free revival is
        // used. Otherwise the free label shows, which matches the charge rule in InstantRessurect.
        if (leftTime > FREE_LEFT_SECONDS)
        {
            if (!RestIsFree())
                respCost.text = GetPrice(leftTime).ToString();
            else
                respCost.text = freeText;
        }
        else
        {
            respCost.text = freeText;
        }

        TimeText.text = (h != 0 ? h + ":" : string.Empty) + (min != 0 || h != 0 ? min_str + ":" : string.Empty) + sec_str;
    }

    /// <summary>
    /// This revives at once. The revival is free if the free one is unused or 300 s or fewer
    /// remain. Otherwise it costs crystals, and the paid-revival counter goes up.
    /// </summary>
    public void InstantRessurect()
    {
        int price = GetPrice(leftTime);

        if (RestIsFree() || Singleton<CrystalController>.Instance.Crystals >= price || leftTime <= FREE_LEFT_SECONDS)
        {
            // Crystals are taken only in the paid case. Raising the counter moves GetPrice to the
            // next RevivePrice tier.
            if (!RestIsFree() && leftTime > FREE_LEFT_SECONDS)
            {
                Singleton<CrystalController>.Instance.AddCrystals(-price);
                isDeathData.IntValue++;
            }
            StopAllCoroutines();
            // ResTime is set to now, so a later NewSave stores a due time that has passed,
            // together with a dead flag of false.
            ResTime = DateTime.UtcNow;
            leftTime = 0;
            Revive();
            Button.Hide();
            Button.Hide();
            timerResp.Hide();
            healScreen.Hide(false);
            Singleton<PlayerController>.Instance.Spawn();
            DogBehaviour.instance.dogAnimator.ReinitCurrentAnimator();
            DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
            DogBehaviour.instance.dogAnimator.FixEars(DogAnimations.Idle);

            Singleton<HealthController>.Instance.AddHealth(800);

            // Spending the free revival creates record 3000. RestIsFree then turns false, later
            // revivals are priced, and NewSave stores the record.
            if (RestIsFree())
            {
                respData = new DBParametrData(3000);
                respData.BoolValue = true;
            }
        }

        else if (Singleton<CrystalController>.Instance.Crystals < price && !InterfaceController.instance.noGoldCloud.gameObject.activeSelf)
        {
            InterfaceController.instance.UniversalAlertWindow.donatWindow.ForceShow(DonatType.DONAT);

        }
    }

    /// <summary>
    /// Set from the start of WaitCoroutine until it ends. The IsAlive setter clears it on death,
    /// and DieToKennel clears it after stopping the coroutine.
    /// </summary>
    bool waitCoroutine = false;

    public void RestoreButtonClick()
    {

    }

    /// <summary>
    /// Stopping coroutines ends any countdown. Load and OnApplicationPause start a new one right
    /// after they call this.
    /// </summary>
    public void DieToKennel()
    {
        // Ставим собаку в конуру
        Singleton<PlayerController>.Instance.Die();
        StopAllCoroutines();
        waitCoroutine = false;
    }

    /// <summary>
    /// Setting IsAlive to true fires none of the setter's death effects. The remaining steps undo
    /// FinishDie's sleep light and hidden background, and turn input back on.
    /// </summary>
    public void Revive()
    {
        // Делаем воскрешение
        IsAlive = true;

        Singleton<LightController>.Instance.sleeplightGO.SetActive(false);
        if (InterfaceController.instance != null)
            InterfaceController.instance.SetActiveBackGroundElements(true);

        if (DogBehaviour.instance != null)
            DogBehaviour.instance.inputIgnore = false;

        Singleton<SleepController>.Instance.SleepTrigger.Show();
    }

    /// <summary>
    /// Records 300 (revival due time), 500 (dead flag in BoolValue, paid-revival count in IntValue)
    /// and 400 (death time). NewSave and Load cache them.
    /// </summary>
    private DBParametrData resData;
    private DBParametrData isDeathData;
    private DBParametrData deathTimeData;

    /// <summary>
    /// Fetches or creates each record once, then writes only what has changed. A live dog whose
    /// stored flag already says alive writes nothing. A live dog with a stale dead flag clears it.
    /// A dead dog writes the flag and both times.
    /// </summary>
    public void NewSave()
    {
        if (respData != null)
            Singleton<DBController>.Instance.AddObject(respData);

        if (resData == null)
            resData = Singleton<DBController>.Instance.GetParamData(300);

        if (resData == null)
            resData = new DBParametrData(300);

        if (isDeathData == null)
            isDeathData = Singleton<DBController>.Instance.GetParamData(500);
        if (isDeathData == null)
            isDeathData = new DBParametrData(500);

        if (deathTimeData == null) deathTimeData = Singleton<DBController>.Instance.GetParamData(400);
        if (deathTimeData == null) deathTimeData = new DBParametrData(400);


        // True only when the dog is alive and the stored flag already says alive.
        if (isDeathData.BoolValue == !IsAlive && IsAlive)
            return;

        isDeathData.BoolValue = !IsAlive;
        Singleton<DBController>.Instance.AddObject(isDeathData);

        if (IsAlive)
            return;

        resData.DateTimeValue = ResTime;
        deathTimeData.DateTimeValue = DeathTime;

        Singleton<DBController>.Instance.AddObject(resData);
        Singleton<DBController>.Instance.AddObject(deathTimeData);
    }

    /// <summary>
    /// Without record 500 nothing was saved, and the dog stays alive. A due time in the future with
    /// the dead flag set restores the stamps and restarts the countdown from the kennel. A dead
    /// flag with a due time already past, when the dog was alive before loading, restarts the
    /// countdown from the current stamps. When called from Awake those stamps are unset, so the
    /// left count is not positive and the revival happens at once. Any other case ends with the dog
    /// alive.
    /// </summary>
    public void Load()
    {
        var saveController = Singleton<SaveController>.Instance;
        var resTimeRecord = Singleton<DBController>.Instance.GetParamData(300);
        isDeathData = Singleton<DBController>.Instance.GetParamData(500);
        var deathTimeRecord = Singleton<DBController>.Instance.GetParamData(400);

        // Captured before the assignment below, which may flip the value through the setter.
        var loadedIsAlive = IsAlive;


        if (isDeathData == null)
        {
            return;
        }

        // Turning a live dog dead here runs the setter's death side effects, onDeath included.
        IsAlive = !isDeathData.BoolValue;

        
        var savedResTime = resTimeRecord.DateTimeValue;
        var deathStartTime = deathTimeRecord.DateTimeValue;
        if (savedResTime > DateTime.UtcNow && (!IsAlive))
        {
            SetDeathTime(savedResTime, deathStartTime);
            DieToKennel();
            StartDeathCoroutine();
        }
        else if (isDeathData.BoolValue && (loadedIsAlive))
        {
                DieToKennel();
                StartDeathCoroutine();
        }
        else
        {
            IsAlive = true;
        }
    }

}
