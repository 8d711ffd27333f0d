using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the time left until energy is full while the dog sleeps, as h:mm:ss.
/// </summary>
public class SleepTimer : MonoBehaviour {
    public Text text;

    public void UpdateTimer(float secondsToFull) {
        if (float.IsNaN(secondsToFull) || float.IsInfinity(secondsToFull) || secondsToFull < 0f) {
            secondsToFull = 0f;
        }
        if (!this.gameObject.activeSelf) {
            this.gameObject.SetActive(true);
        }
        int total = Mathf.CeilToInt(secondsToFull);
        string value = (total / 3600) + ":" + (total / 60 % 60).ToString("00") + ":" + (total % 60).ToString("00");
        if (this.text != null) {
            this.text.text = value;
        }
    }
}
