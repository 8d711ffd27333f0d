/*
 * Fades a CanvasGroup toward full or zero alpha over fadeTime seconds of unscaled time, so it runs
 * even when timeScale is 0. Show activates the object before fading in. A non-forced Hide fades
 * out and deactivates the object at the end. Every call stops the running fade first.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The overlay over the revival countdown. It fades in and out on unscaled time; a forced show
/// appears at once.
/// </summary>
public class HealScreenController : MonoBehaviour {
    public CanvasGroup canvasGroup;
    public float fadeTime = 0.5f;

    public void Show(bool force) {
        this.gameObject.SetActive(true);
        // Stops an unfinished hide, which would otherwise deactivate the object after this Show.
        this.StopAllCoroutines();
        if (force) {
            this.canvasGroup.alpha = 1f;
        } else {
            this.StartCoroutine(this.Fade(this.canvasGroup.alpha, 1f, false));
        }
    }

    public void Hide(bool force) {
        // Coroutines cannot start on an inactive object, so an already hidden screen is left as it
        // is.
        if (!this.gameObject.activeInHierarchy) {
            return;
        }
        this.StopAllCoroutines();
        if (force) {
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(false);
        } else {
            this.StartCoroutine(this.Fade(this.canvasGroup.alpha, 0f, true));
        }
    }

    private IEnumerator Fade(float from, float to, bool disableAtEnd) {
        float t = 0f;
        while (t < 1f) {
            this.canvasGroup.alpha = Mathf.Lerp(from, to, t);
            yield return null;
            // With fadeTime 0.5 and 0.1 s frames, t grows by 0.2 per frame, so the fade takes five
            // frames.
            t += Time.unscaledDeltaTime / this.fadeTime;
        }
        // The last Lerp ran with t below 1, so the exact target is set here.
        this.canvasGroup.alpha = to;
        if (disableAtEnd) {
            this.gameObject.SetActive(false);
        }
    }
}
