/*
 * Keeps this object at the dog's position plus a fixed offset, set on enable and again every
 * frame.
 */
using UnityEngine;

public class DogArrow : MonoBehaviour
{
		public Transform dog;
		public Vector3 offset;

		void OnEnable ()
		{
				transform.position = dog.position + offset;
		}

		void Update ()
		{
				transform.position = dog.position + offset;
		}
}
