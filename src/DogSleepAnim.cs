/*
 * Plays a sprite sequence at 0.05 seconds per frame, after an optional delay, starting from the
 * first sprite on each enable. It loops while the component stays active, or deactivates its
 * object after one pass when disableAfterFirstPlay is set. With 10 sprites, one pass lasts half a
 * second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DogSleepAnim : MonoBehaviour
{
		public Sprite[] sprites;
		public SpriteRenderer spriteRenderer;
		int currIndex;
		public float delay;
		public bool disableAfterFirstPlay;

		void OnEnable ()
		{
				currIndex = 0;
				StartCoroutine (PlayCoroutine ());
		}
    
		void OnDisable ()
		{
        
		}
    
		IEnumerator PlayCoroutine ()
		{
				if (delay != 0) {
						yield return new WaitForSeconds (delay);
				}
				while (isActiveAndEnabled) {
						spriteRenderer.sprite = sprites [currIndex];
						currIndex++;
						if (currIndex >= sprites.Length) {
								currIndex = 0;
								if (disableAfterFirstPlay) {
										gameObject.SetActive (false);
										yield break;
								}
						}
						yield return new WaitForSeconds (0.05f);
				}
		}
}
