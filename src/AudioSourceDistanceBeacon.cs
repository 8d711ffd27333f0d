/*
 * Drives an AudioSource's volume from the distance between this object and the dog, shaped by an
 * AnimationCurve and checked every physics step in FixedUpdate. If no dog transform is assigned,
 * it takes the PlayerController singleton's transform. Start mutes the source, starts it after a
 * one-second delay and disables it when there is no clip. FixedUpdate turns the source off beyond
 * maxDistance plus 3 units and sets the curve-shaped volume within maxDistance. StartPlay enables
 * and plays, optionally with a new clip, and calls FixedUpdate directly so the volume is set at
 * once.
 */
using UnityEngine;

public class AudioSourceDistanceBeacon : MonoBehaviour {

    /// <summary>
    /// The dog transform.
    /// </summary>
    public Transform dogTransform;
    /// <summary>
    /// The max distance.
    /// </summary>
    public float maxDistance;
    /// <summary>
    /// The max value.
    /// </summary>
    public float maxValue = 1f;
    /// <summary>
    /// The source.
    /// </summary>
    public AudioSource source;
    /// <summary>
    /// The curve.
    /// </summary>
    public AnimationCurve curve;

    private float maxDistanceEnabled;
    private Transform cachedTransform;

    private void Start()
    {
        maxDistanceEnabled = maxDistance + 3f;
        source.volume = 0f;
        source.Stop();
        source.PlayDelayed(1f);
        if (source.clip == null)
        {
            source.enabled = false;
        }
    }

    private void OnEnable()
    {
        cachedTransform = this.transform;
        if (dogTransform == null)
        {
            dogTransform = Singleton<PlayerController>.Instance.transform;
        }
    }

    private void FixedUpdate()
    {
        float d = Vector3.Distance(dogTransform.position, cachedTransform.position);
        if (d > maxDistanceEnabled)
        {
            if (source.enabled)
            {
                source.enabled = false;
            }
            return;
        }
        else if (d < maxDistanceEnabled && !source.enabled)
        {
            source.enabled = true;
        }

        if (d > maxDistance)
        {
            source.volume = 0f;
        }
        else
        {
            // k is 1 at the source and 0 at maxDistance; with maxDistance 20 and d 5, k is 0.75
            // and the volume is curve(0.75) times maxValue.
            float k = 1f - d / maxDistance;
            source.volume = curve.Evaluate(k) * maxValue;
        }
    }
    /// <summary>
    /// Starts the play.
    /// </summary>
    /// <param name="clip">Clip.</param>
    public void StartPlay(AudioClip clip)
    {
        source.enabled = true;
        source.clip = clip;
        source.Play();
        FixedUpdate();
    }
    /// <summary>
    /// Starts the play.
    /// </summary>
    public void StartPlay()
    {
        source.enabled = true;
        source.Play();
        FixedUpdate();
    }
}
