/*
 * Shows the damage image on enable or restart and hides it once maxTime seconds pass. Unscaled
 * time keeps the countdown running while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageAnimation : MonoBehaviour
{

		public Image damagImage;
		public float time;
		public float maxTime;

		void OnEnable ()
		{
				time = 0;
				damagImage.gameObject.SetActive (true);
		}

		public void EnableAnimation ()
		{
				time = 0;
				damagImage.gameObject.SetActive (true);
		}

		public void DisableAnimation ()
		{
				damagImage.gameObject.SetActive (false);
		}

		void Update ()
		{
				time += Time.unscaledDeltaTime;
				if (time > maxTime) {
						DisableAnimation ();
				}
		}
}
