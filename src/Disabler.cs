/*
 * Deactivates the assigned object when Disable is called, and does nothing if none is set.
 */
using UnityEngine;

public class Disabler : MonoBehaviour {
    public GameObject go;
	
    public void Disable()
    {
        if(go != null)
            go.SetActive(false);
    }
}
