using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal ScrollRect to whole pages, one child of its content a page. Runs on unscaled
/// time, since windows that scroll stop game time.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class HorizontalScrollSnap : MonoBehaviour {
    public float snapTime = 0.25f;

    public event Action<int> onScrollFinish;

    private ScrollRect scrollRect;

    private ScrollRect ScrollRect {
        get {
            if (this.scrollRect == null) {
                this.scrollRect = this.GetComponent<ScrollRect>();
            }
            return this.scrollRect;
        }
    }

    private int PageCount {
        get { return this.ScrollRect.content.childCount; }
    }

    public void StartSnap(int page) {
        page = Mathf.Clamp(page, 0, Mathf.Max(0, this.PageCount - 1));
        this.StopAllCoroutines();
        this.StartCoroutine(this.SnapCoroutine(page));
    }

    /// <summary>
    /// Wired to the end of a drag: snaps to the page nearest the current position.
    /// </summary>
    public void OnEndDrag(BaseEventData data) {
        int pages = this.PageCount;
        int page = pages > 1 ? Mathf.RoundToInt(this.ScrollRect.horizontalNormalizedPosition * (pages - 1)) : 0;
        this.StartSnap(page);
    }

    private IEnumerator SnapCoroutine(int page) {
        int pages = this.PageCount;
        float from = this.ScrollRect.horizontalNormalizedPosition;
        float to = pages > 1 ? (float)page / (pages - 1) : 0f;
        float t = 0f;
        while (t < 1f) {
            t += Time.unscaledDeltaTime / this.snapTime;
            this.ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(from, to, t);
            yield return null;
        }
        this.ScrollRect.horizontalNormalizedPosition = to;
        if (this.onScrollFinish != null) {
            this.onScrollFinish(page);
        }
    }
}
