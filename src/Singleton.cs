/*
 * Gives each derived MonoBehaviour one static Instance, set in Awake or found in the scene on
 * first use.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T> {
    private static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                // Before any Awake has run, the scene is searched; the result is null when no such
                // object exists.
                instance = Object.FindObjectOfType<T>();
            }
            return instance;
        }
        set {
            instance = value;
        }
    }

    protected virtual void Awake() {
        // A later Awake replaces any earlier instance.
        Instance = (T)this;
    }
}
