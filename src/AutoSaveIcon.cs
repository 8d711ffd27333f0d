/*
 * Deactivates its GameObject one second after each time it is enabled.
 */
using UnityEngine;

public class AutoSaveIcon : MonoBehaviour {

	void Awake () 
	{
	    
	}

    void OnEnable()
    {
        Invoke("Disable", 1f);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
