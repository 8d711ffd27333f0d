/*
 * Shows the shadow only while the tracked transform's y is at least 1, checking every physics step
 * and toggling the object only when its state must change.
 */
using UnityEngine;

public class DogShadowController : MonoBehaviour
{
		public Transform _cachedTransform;
		public GameObject shadowGO;

		void FixedUpdate ()
		{
				if (shadowGO.activeInHierarchy) {
						if (_cachedTransform.position.y < 1) {
								shadowGO.SetActive (false);
						}					
				} else {
						if (!shadowGO.activeInHierarchy) {
								if (_cachedTransform.position.y >= 1) {
										shadowGO.SetActive (true);
								}
						}
				}
		}
}
