/*
 * Keeps this object on BalloonTransform's position and rotation every frame while playing, and
 * switches the particle emitter on in Play and off in Stop. Awake puts the particles' renderer on
 * the Player sorting layer at order 10.
 */
using UnityEngine;

public class BalloonController : MonoBehaviour {

	/// <summary>
    /// The particles.
    /// </summary>
	public ParticleEmitter particles;

    /// <summary>
    /// The angle offset.
    /// </summary>
	public Vector3 angleOffset;
    /// <summary>
    /// The position offset.
    /// </summary>
	public Vector3 positionOffset;
    /// <summary>
    /// The balloon transform.
    /// </summary>
	public Transform BalloonTransform;

    /// <summary>
    /// The _cached transform.
    /// </summary>
	public Transform _cachedTransform;
    /// <summary>
    /// The is playing.
    /// </summary>
	bool isPlaying;

    /// <summary>
    /// The timer.
    /// </summary>
	float timer;
    /// <summary>
    /// The is stopped.
    /// </summary>
	bool isStopped;

    /// <summary>
	/// Awake this instance.
	/// </summary>
    void Awake () 
	{
		_cachedTransform = transform;
		particles.GetComponent<ParticleRenderer> ().sortingLayerName = "Player";
		particles.GetComponent<ParticleRenderer> ().sortingOrder = 10;
	}
    /// <summary>
    /// Play this instance.
    /// </summary>
    public void Play()
    {
        isPlaying = true;
        // Update is called directly so the object is moved onto the balloon before emission
        // starts, not one frame later.
        Update();
        particles.emit = true;
    }
	public void Stop()
	{
		// Stop does nothing unless Play ran, so repeated calls do not touch the emitter or timer
		// again.
		if(!isPlaying)return;
	    isPlaying = false;
	    particles.emit = false;
	    timer = 0;
	}
    /// <summary>
    /// Update this instance.
    /// </summary>
	void Update () 
	{
		if(!isPlaying)return;
	    _cachedTransform.position = BalloonTransform.position;
	    _cachedTransform.rotation = BalloonTransform.rotation;
	}
}
