using UnityEngine;

/// <summary>
/// Tracks whether a social network window is open, so pausing for it does not put the dog to sleep.
/// </summary>
public class SocialWindowsController : MonoBehaviour {
    public static SocialWindowsController instance;

    public bool IS_SOCIAL_OPENED;

    public SocialWindowsController() {
        instance = this;
    }

    void Awake() {
        instance = this;
    }
}
