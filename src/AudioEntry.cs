using UnityEngine;

[System.Serializable]  // this allows Unity to serialize this class's data to the Inspector
public class AudioEntry {
	public AudioTypes code;
	public AudioClip sound;
	public string description;
}
