/*
 * Sets app-wide frame rate and screen settings once in Awake, and shows the pause panel when the
 * app resumes while the dog is in the air.
 */
using UnityEngine;

public class ApplicationController : MonoBehaviour {

    /// <summary>
    /// The lock framerate.
    /// </summary>
    public bool LockFramerate = true;

	void Awake()
    {		
		Application.runInBackground = false;
		useGUILayout = false;
		// The target is 45 frames per second, set here whatever LockFramerate holds.
		Application.targetFrameRate = 45;
		try
        {
             // The fullscreen request sits inside a try, so an exception from it cannot stop the
             // rest of Awake.
             Screen.fullScreen = true;
        }
        catch (System.Exception) { }
	}
    /// <summary>
    /// Ons the application pause.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
	public void OnApplicationPause(bool pause)
	{      
		// pause is false when the app is resumed, so the in-air check runs only on resume.
		if(!pause)
		{
            if (DogBehaviour.instance.InAir())
            {
                PausePanel.Instance.ShowPause(true);
            }
		}
	}
    public void OnApplicationQuit()
    {
    }    
}
