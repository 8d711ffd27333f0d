/*
 * Shows a cloud hint over a chest when the player enters this trigger and reverses it on exit.
 * Entry plays "CloudAnim" only if CheckPlayer fails, CheckOnlyPlayer passes, the chest is closed,
 * showBoxHint is true and the chest has no vertical velocity.
 */
using UnityEngine;

public class BoxTrigger : MonoBehaviour
{
	public GameObject DeathContoller;
	public SleepController sleepController;
	public DogBehaviour DogBehaviour;
	public BoxBehaviour ChestBehaviour;
	public bool wasTriggered = false;
	
	private Transform _transform;

	void Awake()
	{
		sleepController = Singleton<SleepController>.Instance;
		DogBehaviour = global::DogBehaviour.instance;
		
		_transform = transform;
	}
	
	public void OnTriggerEnter2D(Collider2D other)
	{
		if (ChestBehaviour.CheckPlayer(other))
		{
		}
		else if (ChestBehaviour.CheckOnlyPlayer(other) && ChestBehaviour.IsClose())
		{
			if (ChestController.showBoxHint == false)
				return;
			if (Mathf.Abs(ChestBehaviour.rigidbody2D.velocity.y) > 0f)
				return;
			ChestBehaviour.SpawnCloudAnim();
			ChestBehaviour.CloudAnimation.gameObject.SetActive(true);
			ChestBehaviour.CloudAnimation.Play("CloudAnim");	
			// Advancing the animator by one frame applies the new state at once.
			ChestBehaviour.CloudAnimation.Update(Time.deltaTime);
		}
	}
	
	public void OnTriggerExit2D(Collider2D other)
	{
		if (ChestBehaviour.CheckOnlyPlayer(other))
		{
			if (ChestBehaviour.CloudAnimation != null && ChestBehaviour.CloudAnimation.gameObject.activeSelf)
				ChestBehaviour.CloudAnimation.Play("CloudAnimReverse");	
		}
	}
}
