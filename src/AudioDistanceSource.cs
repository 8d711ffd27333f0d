/*
 * Fades an AudioSource linearly with the distance between this object and the dog's transform. If
 * no dog transform is assigned, it takes the PlayerController singleton's transform. Awake mutes
 * the source and starts it after a one-second delay, or disables it when there is no clip. Update
 * disables the source beyond maxDistance plus 3 units and sets the volume within range. StartPlay
 * enables the source, optionally swaps the clip, plays it and calls Update at once, so the volume
 * is right before the next frame.
 */
using UnityEngine;

public class AudioDistanceSource : MonoBehaviour {

    private Transform cachedTransform;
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

    private float maxDistanceEnabled;

    private void Awake()
    {
        // Between maxDistance and this limit the source stays enabled at zero volume, so it is not
        // toggled on and off right at the edge of hearing.
        maxDistanceEnabled = maxDistance + 3f;
        source.volume = 0f;
        source.Stop();
        if (source.clip == null)
        {
            source.enabled = false;
        }
        else
        {
            source.PlayDelayed(1f);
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

    private void Update()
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
            // Linear falloff: with maxDistance 10 and maxValue 1, d = 4 gives 1 - 0.4 = 0.6, and d
            // = 0 gives the full maxValue.
            source.volume = maxValue - (d / maxDistance * maxValue);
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
        Update();
    }
    /// <summary>
    /// Starts the play.
    /// </summary>
    public void StartPlay()
    {
        source.enabled = true;
        source.Play();
        Update();
    }
}
