/*
 * Sleep lives in three flags: sleeping, sleepingHouse and blocked. Every entry goes through
 * FallAsleep, which does nothing while already asleep. Every exit goes through the IsSleeping
 * setter, which clears all three flags. While asleep the dog's state changes are watched, so the
 * first movement ends sleep, and wakeRaised limits OnWakeUp to once per sleep. Save packs the two
 * extra flags into IntValue bits 1 and 2. Awake unpacks them and Start redraws the sleeping view.
 * OnSleep is static, while OnWakeUp belongs to the instance.
 */
using System;
using UnityEngine;

/// <summary>
/// The dog's sleep. Sleep starts by the kennel button, on app pause, after a long idle time or as a
/// blocked sleep when energy runs out; any movement of the dog ends it. Saved under param 6110.
/// </summary>
public class SleepController : Singleton<SleepController> {
    private const int SLEEP_PARAM_ID = 6110;

    /// <summary>
    /// Its triggered flag decides whether a new sleep counts as a home sleep.
    /// </summary>
    public MultipleTrigger SleepTrigger;
    public SleepTimer timer;

    /// <summary>
    /// Static, so listeners need no reference to the instance; it is raised last in FallAsleep.
    /// </summary>
    public static event Action OnSleep;
    public event Action OnWakeUp;

    private bool sleeping;
    private bool sleepingHouse;
    private bool blocked;
    /// <summary>
    /// True once the current or last sleep has raised OnWakeUp; it starts true so nothing fires
    /// before any sleep.
    /// </summary>
    private bool wakeRaised = true;
    /// <summary>
    /// Keeps OnDogStateChange from being added to the dog's event twice.
    /// </summary>
    private bool subscribed;
    private DBParametrData data;

    public bool IsSleeping {
        get {
            return this.sleeping;
        }
        set {
            if (value) {
                // Passes the current blocked flag through to FallAsleep; it is false while awake,
                // because every wake clears it.
                this.FallAsleep(this.InKennel(), this.blocked);
            } else if (this.sleeping) {
                // Clears the flags and restores the awake view but raises no OnWakeUp; WakeUp and
                // OnDogStateChange raise it afterwards.
                this.sleeping = false;
                this.sleepingHouse = false;
                this.blocked = false;
                this.wakeRaised = false;
                this.ShowAwake();
            }
        }
    }

    private SleepTimer Timer {
        get {
            // With no timer assigned, the EnergyController's timer is used and kept.
            if (this.timer == null && Singleton<EnergyController>.Instance != null) {
                this.timer = Singleton<EnergyController>.Instance.timer;
            }
            return this.timer;
        }
    }

    public bool IsSleepingHouse {
        get {
            return this.sleeping && this.sleepingHouse;
        }
    }

    protected override void Awake() {
        base.Awake();
        this.data = Singleton<DBController>.Instance.GetParamData(SLEEP_PARAM_ID);
        // BoolValue holds the sleeping flag, and IntValue bit 1 means home sleep and bit 2
        // blocked, so 3 means both.
        if (this.data != null && this.data.BoolValue) {
            this.sleeping = true;
            this.sleepingHouse = (this.data.IntValue & 1) != 0;
            this.blocked = (this.data.IntValue & 2) != 0;
            // No OnSleep is raised for a restored sleep, and the next movement will raise
            // OnWakeUp.
            this.wakeRaised = false;
        }
    }

    void Start() {
        if (this.sleeping) {
            // Drawn in Start, after scene objects have run Awake, because ShowAsleep uses other
            // controllers.
            this.ShowAsleep();
        }
    }

    /// <summary>
    /// Pausing the app puts the dog to sleep only when nothing is loading, being bought or open in
    /// a social window or comic, and a living dog stands on the ground.
    /// </summary>
    public static bool CanSleepOnPause() {
        if (Instance == null || LoadingScreen.IS_LOADING_NOW) {
            return false;
        }
        if (Singleton<DeathContoller>.Instance == null || !Singleton<DeathContoller>.Instance.IsAlive) {
            return false;
        }
        if (DogBehaviour.instance == null || DogBehaviour.instance.InAir()) {
            return false;
        }
        if (SocialWindowsController.instance != null && SocialWindowsController.instance.IS_SOCIAL_OPENED) {
            return false;
        }
        if (BillingController.PurchaseNow) {
            return false;
        }
        return ComicsController.instance == null || !ComicsController.instance.IsComicsActive();
    }

    /// <summary>
    /// The sleep button: in the kennel the dog sleeps at home, elsewhere where it stands.
    /// </summary>
    public void Sleep() {
        if (!this.CanSleepNow()) {
            return;
        }
        // Only button sleeps notify the tutorial; AutoSleep skips this.
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnSleepByButton();
        }
        this.FallAsleep(this.InKennel(), false);
    }

    public void AutoSleep() {
        if (this.CanSleepNow()) {
            this.FallAsleep(this.InKennel(), false);
        }
    }

    private bool CanSleepNow() {
        if (this.sleeping || !Singleton<DeathContoller>.Instance.IsAlive) {
            return false;
        }
        // A missing dog does not prevent sleep here, unlike in CanSleepOnPause.
        return DogBehaviour.instance == null || !DogBehaviour.instance.InAir();
    }

    public void WakeUp() {
        if (!this.sleeping) {
            return;
        }
        // The setter restores the interface; the idle animation then keeps the dog's current
        // facing.
        this.IsSleeping = false;
        if (DogBehaviour.instance != null) {
            DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
        }
        this.InvokeWakeUpEvent();
    }

    public void InvokeWakeUpEvent() {
        // Marks the event as raised, so OnDogStateChange does not raise it again for this sleep.
        this.wakeRaised = true;
        if (this.OnWakeUp != null) {
            this.OnWakeUp();
        }
    }

    public bool IsSleepingBlocked() {
        return this.sleeping && this.blocked;
    }

    public void StartBlockedSleep() {
        // When already asleep, only the block is added; the view and the events are unchanged.
        if (this.sleeping) {
            this.blocked = true;
            return;
        }
        this.FallAsleep(this.InKennel(), true);
    }

    /// <summary>
    /// Ends the forced part of the sleep; the dog sleeps on until it moves.
    /// </summary>
    public void StopBlockedSleep() {
        this.blocked = false;
    }

    public void Save() {
        // Awake may have found no record, so the database is read again.
        if (this.data == null) {
            this.data = Singleton<DBController>.Instance.GetParamData(SLEEP_PARAM_ID);
        }
        // Uses the same bits that Awake reads.
        int flags = (this.sleepingHouse ? 1 : 0) | (this.blocked ? 2 : 0);
        if (this.data == null) {
            this.data = new DBParametrData(SLEEP_PARAM_ID);
        } else if (this.data.BoolValue == this.sleeping && this.data.IntValue == flags) {
            return;
        }
        this.data.BoolValue = this.sleeping;
        this.data.IntValue = flags;
        // Each written change carries the current UTC time.
        this.data.DateTimeValue = DateTime.UtcNow;
        Singleton<DBController>.Instance.AddObject(this.data);
    }

    void OnApplicationPause(bool pause) {
        // Going to the background can start a sleep; coming back does not end it.
        if (pause && !this.sleeping && CanSleepOnPause()) {
            this.FallAsleep(this.InKennel(), false);
        }
    }

    private bool InKennel() {
        return this.SleepTrigger != null && this.SleepTrigger.triggered;
    }

    private void FallAsleep(bool house, bool blockedSleep) {
        if (this.sleeping) {
            return;
        }
        this.sleeping = true;
        this.sleepingHouse = house;
        // Every entry sets all three flags, so a new sleep never inherits an old home or block
        // flag.
        this.blocked = blockedSleep;
        this.wakeRaised = false;
        this.ShowAsleep();
        // Falling asleep and waking both report RegisterAction(false).
        if (VegetableAutoSleepController.instance != null) {
            VegetableAutoSleepController.instance.RegisterAction(false);
        }
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnSleep();
        }
        if (OnSleep != null) {
            OnSleep();
        }
    }

    private void ShowAsleep() {
        if (DogBehaviour.instance != null) {
            DogBehaviour.instance.dogAnimator.ShowAnimation(DogAnimations.SleepIdle, true);
            // Subscribes once per sleep, so the dog's next state change wakes it.
            if (!this.subscribed) {
                DogBehaviour.instance.OnStateChange += this.OnDogStateChange;
                this.subscribed = true;
            }
        }
        if (SoundsController.instance != null) {
            SoundsController.instance.StopIdle();
        }
        if (Singleton<LightController>.Instance != null) {
            Singleton<LightController>.Instance.EnableSleepGO();
        }
        if (InterfaceController.instance != null) {
            InterfaceController.instance.SetActiveBackGroundElements(false);
            InterfaceController.instance.uiArrowsParentAlphaGroup.alpha = 0;
        }
        // The kennel prompt is hidden while asleep and shown again on waking if the trigger is
        // still set and the dog is alive.
        if (this.SleepTrigger != null && this.SleepTrigger.isShowed) {
            this.SleepTrigger.Hide();
        }
        if (this.Timer != null) {
            this.Timer.gameObject.SetActive(true);
        }
    }

    private void ShowAwake() {
        // Unsubscribes, so later state changes no longer reach this handler.
        if (this.subscribed && DogBehaviour.instance != null) {
            DogBehaviour.instance.OnStateChange -= this.OnDogStateChange;
        }
        this.subscribed = false;
        if (this.Timer != null) {
            this.Timer.gameObject.SetActive(false);
        }
        if (InterfaceController.instance != null) {
            InterfaceController.instance.SetActiveBackGroundElements(true);
            InterfaceController.instance.uiArrowsParentAlphaGroup.alpha = 1;
        }
        if (this.SleepTrigger != null && this.SleepTrigger.triggered && Singleton<DeathContoller>.Instance.IsAlive) {
            this.SleepTrigger.Show();
        }
        if (VegetableAutoSleepController.instance != null) {
            VegetableAutoSleepController.instance.RegisterAction(false);
        }
    }

    /// <summary>
    /// Any state change wakes the dog, whatever the new state; OnWakeUp is raised only if this
    /// sleep has not raised it yet.
    /// </summary>
    private void OnDogStateChange(MovementState state) {
        if (this.sleeping) {
            this.IsSleeping = false;
        }
        if (!this.wakeRaised) {
            this.InvokeWakeUpEvent();
        }
    }
}
