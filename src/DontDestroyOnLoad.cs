/*
 * Keeps its game object alive across scene loads, starting from Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
   
    void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
