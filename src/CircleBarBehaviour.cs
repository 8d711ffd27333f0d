using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Radial stat bar holding a fraction 0..1. Value is the last value set; the fill follows it over
/// animTime seconds of unscaled time unless the change is instant.
/// </summary>
public class CircleBarBehaviour : MonoBehaviour {
    public Image fill;
    public GameObject glow;
    /// <summary>
    /// Shown while the value is low but above zero.
    /// </summary>
    public GameObject lowIndicator;
    public float animTime = 0.3f;

    private float value = 1f;
    private float shown = 1f;
    private float speed;

    public float Value {
        get { return this.value; }
    }

    public void SetValue(float value01, bool instant, bool low = false) {
        this.value = Mathf.Min(1f, Mathf.Max(0f, value01));
        if (this.lowIndicator != null) {
            this.lowIndicator.SetActive(low);
        }
        if (instant) {
            this.shown = this.value;
            this.speed = 0f;
            UpdateFill();
        } else {
            this.speed = Mathf.Abs(this.value - this.shown) / this.animTime;
        }
    }

    public void Glow(bool on) {
        if (this.glow != null) {
            this.glow.SetActive(on);
        }
    }

    void Update() {
        if (this.shown == this.value) {
            return;
        }
        float step = this.speed * Time.unscaledDeltaTime;
        this.shown = this.shown < this.value ? Mathf.Min(this.value, this.shown + step) : Mathf.Max(this.value, this.shown - step);
        UpdateFill();
    }

    private void UpdateFill() {
        if (this.fill != null) {
            this.fill.fillAmount = this.shown;
        }
    }
}
