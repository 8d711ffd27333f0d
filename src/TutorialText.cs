/*
 * Scales x and y together over scaleTime seconds of unscaled time. StartScale grows the object
 * from zero. StartReverseScale shrinks it from its current size and then asks the tutorial to
 * finish. Each call stops any running scale first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint of the in-game tutorial: it scales in, and scales out before the tutorial is cleared
/// (IngameTutorial.FinishTutorialDelayed).
/// </summary>
public class TutorialText : MonoBehaviour {
    public Text text;
    public float scaleTime = 0.3f;

    public void StartScale() {
        StopAllCoroutines();
        StartCoroutine(this.Scale(0f, 1f, false));
    }

    public void StartReverseScale() {
        StopAllCoroutines();
        // An inactive object cannot run a coroutine, so the finish happens at once.
        if (!gameObject.activeInHierarchy) {
            this.OnReverseEnd();
            return;
        }
        // Starts from the current x, so a reverse during a grow shrinks from where it stands.
        StartCoroutine(this.Scale(transform.localScale.x, 0f, true));
    }

    private IEnumerator Scale(float from, float to, bool reverse) {
        float t = 0f;
        while (t < 1f) {
            float s = Mathf.Lerp(from, to, t);
            transform.localScale = new Vector3(s, s, 1f);
            yield return null;
            // A scaleTime of zero or less finishes in a single frame.
            t += this.scaleTime > 0f ? Time.unscaledDeltaTime / this.scaleTime : 1f;
        }
        transform.localScale = new Vector3(to, to, 1f);
        if (reverse) {
            this.OnReverseEnd();
        }
    }

    private void OnReverseEnd() {
        // Restores full size after the shrink, before the tutorial is told.
        transform.localScale = Vector3.one;
        if (IngameTutorial.instance != null) {
            // SendMessage calls FinishTutorialDelayed by name, and reaches it even if it is not
            // public.
            IngameTutorial.instance.SendMessage("FinishTutorialDelayed");
        }
    }
}
