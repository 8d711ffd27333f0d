using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen comic made of Image panels. Game time is stopped while it runs, so fades use
/// unscaled time; a tap anywhere sets tapped, and every fade clears it.
/// </summary>
public abstract class AbstractComics : MonoBehaviour {
    public Animation skipButton;
    public Image[] images;
    public AudioSource audioSource;
    public AudioClip[] sounds;
    /// <summary>
    /// Seconds one image takes to fade in or out.
    /// </summary>
    public float fadeTime = 0.5f;
    /// <summary>
    /// Scale of a panel when fully faded out; it grows to 1 as it fades in.
    /// </summary>
    public float minScale = 0.9f;

    protected bool tapped;

    public abstract void StartComics();

    public abstract void FinishComics();

    public abstract bool IsEnable();

    protected virtual void Update() {
        if (Input.GetMouseButtonDown(0)) {
            this.tapped = true;
        }
    }

    /// <summary>
    /// The skip button: stops the comic and finishes it at once.
    /// </summary>
    public virtual void Skip() {
        StopAllCoroutines();
        FinishComics();
    }

    protected void PlaySound(int index) {
        if (this.audioSource == null || this.sounds == null || index >= this.sounds.Length) {
            return;
        }
        this.audioSource.clip = this.sounds[index];
        this.audioSource.Play();
    }

    /// <summary>
    /// Fades every entry's colour from min to max (or back when fadeIn is false), each starting
    /// after its offset in seconds, and scales the images that allow it. Taps made before or
    /// during the fade are dropped.
    /// </summary>
    protected IEnumerator FadeEnumerator(ComicsImageEntry[] entries, bool fadeIn) {
        this.tapped = false;
        float maxOffset = 0f;
        foreach (ComicsImageEntry entry in entries) {
            maxOffset = Math.Max(maxOffset, entry.offset);
        }
        float time = 0f;
        while (true) {
            foreach (ComicsImageEntry entry in entries) {
                float t = this.fadeTime > 0f ? (time - entry.offset) / this.fadeTime : 1f;
                t = Math.Min(1f, Math.Max(0f, t));
                if (!fadeIn) {
                    t = 1f - t;
                }
                entry.image.color = new Color(
                    entry.min.r + (entry.max.r - entry.min.r) * t,
                    entry.min.g + (entry.max.g - entry.min.g) * t,
                    entry.min.b + (entry.max.b - entry.min.b) * t,
                    entry.min.a + (entry.max.a - entry.min.a) * t);
                if (entry.needChangeScale) {
                    float scale = this.minScale + (1f - this.minScale) * t;
                    entry.image.transform.localScale = new Vector3(scale, scale, 1f);
                }
            }
            if (time >= this.fadeTime + maxOffset) {
                break;
            }
            yield return null;
            time += Time.unscaledDeltaTime;
        }
        this.tapped = false;
    }
}
