/*
 * A coroutine ticks frequency times a second while the component is enabled and moves the bar's
 * value, which is the only store of courage; GetScare reads it back. Each tick either restores
 * courage or drains it according to depth. Crossing below warningValue plays the stats animation
 * and can start the FEAR tutorial. Save writes the value to its DBParametrData record only when it
 * differs from what is stored.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The dog's courage, 0..1: it falls in the dark underground, away from torches, and comes back on
/// the surface, near a torch or while sleeping. Below 0.1 the dog idles in fear. Saved under 6111.
/// </summary>
public class ScareController : Singleton<ScareController> {
    private const int SCARE_PARAM_ID = 6111;

    public CircleBarBehaviour Bar;
    /// <summary>
    /// Base loss per second in the dark; each tick applies it divided by frequency.
    /// </summary>
    public float lostPerSecondInDark = 0.002f;
    /// <summary>
    /// Extra loss per second for each unit of depth, taken as the absolute y.
    /// </summary>
    public float lostPerSecondPerDepth = 0.0001f;
    public float restorePerSecond = 0.01f;
    /// <summary>
    /// Ticks per second; each tick waits 1/frequency seconds, so 2 gives half-second steps.
    /// </summary>
    public float frequency = 2f;
    /// <summary>
    /// Dropping from at or above this value to below it triggers the warning.
    /// </summary>
    public float warningValue = 0.2f;

    private DBParametrData data;

    protected override void Awake() {
        base.Awake();
        this.data = Singleton<DBController>.Instance.GetParamData(SCARE_PARAM_ID);
        // With no stored record, courage starts full at 1.
        this.Bar.SetValue(this.data != null ? this.data.FloatValue : 1f, true);
        this.Bar.Glow(this.Bar.Value < 0.1f);
    }

    void OnEnable() {
        base.StartCoroutine(this.ScareTimer());
    }

    void OnDisable() {
        base.StopAllCoroutines();
    }

    public float GetScare() {
        return this.Bar.Value;
    }

    private IEnumerator ScareTimer() {
        while (true) {
            yield return new WaitForSeconds(1f / this.frequency);
            // While the dog is dead or the player is missing, the tick passes with no change.
            if (!Singleton<DeathContoller>.Instance.IsAlive || Singleton<PlayerController>.Instance == null) {
                continue;
            }
            Vector2 pos = Singleton<PlayerController>.Instance.transform.position;
            bool sleeping = Singleton<SleepController>.Instance != null && Singleton<SleepController>.Instance.IsSleeping;
            // Anywhere above y = -1 counts as lit; deeper down, only a nearby active torch does.
            bool light = pos.y > -1f || Singleton<LightController>.Instance.IsActiveTorchNearPlayer(pos);
            if (sleeping || light) {
                // With the defaults, each tick adds 0.01 / 2 = 0.005, so courage goes from 0 to 1
                // in 100 s.
                this.AddScare(this.restorePerSecond / this.frequency);
            } else if (InterfaceController.instance == null || !InterfaceController.instance.IsAnyWindowsOpened()) {
                // With the defaults at y = -10, each tick loses (0.002 + 0.0001 × 10) / 2 =
                // 0.0015, which is 0.003 per second.
                this.AddScare(-(this.lostPerSecondInDark + this.lostPerSecondPerDepth * Mathf.Abs(pos.y)) / this.frequency);
            }
        }
    }

    private void AddScare(float value) {
        float before = this.Bar.Value;
        // The result is kept in 0..1 whatever the step.
        float after = Mathf.Clamp01(before + value);
        this.Bar.SetValue(after, false, after < 0.1f && after > 0f);
        this.Bar.Glow(after < 0.1f);
        // Fires only on the downward crossing, not on every tick spent below the level.
        if (before >= this.warningValue && after < this.warningValue && StatsController.instance != null) {
            StatsController.instance.ShowScareAnim();
        }
        // The tutorial starts only while its state is still NOT_STARTED.
        if (after < this.warningValue && IngameTutorial.GetKey(IngameTutorialTypes.FEAR) == IngameTutorialState.NOT_STARTED) {
            IngameTutorial.StartTutorial(IngameTutorialTypes.FEAR);
        }
    }

    public void Save() {
        // Awake may have found no record, so the database is read again before deciding.
        if (this.data == null) {
            this.data = Singleton<DBController>.Instance.GetParamData(SCARE_PARAM_ID);
        }
        if (this.data == null) {
            // With no record yet, a new one is made with this id.
            this.data = new DBParametrData(SCARE_PARAM_ID);
        } else if (this.data.FloatValue == this.Bar.Value) {
            return;
        }
        this.data.FloatValue = this.Bar.Value;
        Singleton<DBController>.Instance.AddObject(this.data);
    }
}
