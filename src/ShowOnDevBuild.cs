/*
 * Keeps its object active only in development builds and deactivates it otherwise.
 */
using UnityEngine;

public class ShowOnDevBuild : MonoBehaviour {
	void Awake () {
		gameObject.SetActive (Debug.isDebugBuild);
	}
}
