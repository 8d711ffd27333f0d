/*
 * Deactivates its object time seconds after each enable; re-enabling cancels any pending disable.
 */
using UnityEngine;

public class DelayedDisableBehavior : MonoBehaviour
{
		public float time;

		void OnEnable ()
		{
				CancelInvoke ("Disable");
				Invoke ("Disable", time);
		}

		public void Disable ()
		{
				gameObject.SetActive (false);
		}
}
