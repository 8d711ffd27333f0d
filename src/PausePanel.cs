using UnityEngine;

/// <summary>
/// The pause menu. Showing it can stop the game; closing it brings timeScale back at once (force)
/// or gradually in real time while SpeedRaiseUp allows it.
/// </summary>
public class PausePanel : Singleton<PausePanel> {
    public static bool SpeedRaiseUp = true;

    public GameObject pauseGO;
    // timeScale gained per second of real time while it rises back to 1.
    public float raiseSpeed = 2f;

    private bool raising;

    public void ShowPause(bool stopTime) {
        this.raising = false;
        this.pauseGO.SetActive(true);
        if (stopTime) {
            Time.timeScale = 0;
        }
    }

    public void Close(bool force) {
        this.pauseGO.SetActive(false);
        this.raising = !force;
        if (force) {
            Time.timeScale = 1;
        }
    }

    void Update() {
        if (!this.raising || !SpeedRaiseUp) {
            return;
        }
        Time.timeScale = Mathf.Min(1f, Time.timeScale + Time.unscaledDeltaTime * this.raiseSpeed);
        this.raising = Time.timeScale < 1f;
    }
}
