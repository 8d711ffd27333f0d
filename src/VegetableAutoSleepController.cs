using UnityEngine;

/// <summary>
/// Puts the dog to sleep after sleepAfterSeconds without any action of the player.
/// </summary>
public class VegetableAutoSleepController : MonoBehaviour {
    public static VegetableAutoSleepController instance;

    public float sleepAfterSeconds = 300f;

    private float idleTime;

    public VegetableAutoSleepController() {
        instance = this;
    }

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Any action of the player restarts the idle time; with sleepNow the dog falls asleep at once.
    /// </summary>
    public void RegisterAction(bool sleepNow) {
        this.idleTime = sleepNow ? this.sleepAfterSeconds : 0f;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            this.idleTime = 0f;
            return;
        }
        SleepController sleep = Singleton<SleepController>.Instance;
        if (sleep == null || sleep.IsSleeping || DogBehaviour.instance == null || DogBehaviour.instance.state != MovementState.FREE) {
            this.idleTime = 0f;
            return;
        }
        if (InterfaceController.instance != null && InterfaceController.instance.IsAnyWindowsOpened()) {
            this.idleTime = 0f;
            return;
        }
        this.idleTime += Time.deltaTime;
        if (this.idleTime >= this.sleepAfterSeconds) {
            this.idleTime = 0f;
            sleep.AutoSleep();
        }
    }
}
