using System;
using UnityEngine;

/// <summary>
/// Screen arrow for a world target (Parent): it sits over the target while the target is on
/// screen, and at the screen edge, turned towards it, while it is not. Its parent must be a
/// full-screen RectTransform.
/// </summary>
public class BeaconFlagBehaviour : MonoBehaviour {
    public GameObject Parent;
    /// <summary>
    /// Viewport margin kept from the screen edge.
    /// </summary>
    public float margin = 0.08f;

    public bool TargetOnScreen { get; private set; }

    void LateUpdate() {
        if (this.Parent == null || Camera.main == null) {
            return;
        }
        Vector3 view = Camera.main.WorldToViewportPoint(this.Parent.transform.position);
        this.TargetOnScreen = view.x >= 0f && view.x <= 1f && view.y >= 0f && view.y <= 1f;
        float x = Math.Min(1f - this.margin, Math.Max(this.margin, view.x));
        float y = Math.Min(1f - this.margin, Math.Max(this.margin, view.y));
        float angle = 0f;
        if (!this.TargetOnScreen) {
            angle = (float)(Math.Atan2(view.y - 0.5f, view.x - 0.5f) * 180.0 / Math.PI) - 90f;
        }
        Rect area = transform.parent.GetComponent<RectTransform>().rect;
        transform.localPosition = new Vector3(area.width * (x - 0.5f), area.height * (y - 0.5f), 0f);
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }
}
