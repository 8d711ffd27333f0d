using System;
using UnityEngine;

/// <summary>
/// Local notifications. The death push is due when revival is ready; a later call replaces it.
/// </summary>
public class PushNotifyController : MonoBehaviour {
    public static PushNotifyController instance;

    public DateTime deathPushTime { get; private set; }

    void Awake() {
        instance = this;
    }

    public void SendDeathPush(long secondsUntilRevive) {
        this.deathPushTime = DateTime.UtcNow.AddSeconds(secondsUntilRevive);
        Debug.Log("Death push scheduled for " + this.deathPushTime.ToString("u"));
    }
}
