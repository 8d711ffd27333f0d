using UnityEngine;

/// <summary>
/// A torch. Range is its current light radius, maxRange the farthest it can reach. Positions and
/// Range must stay within ±255 for the light texture.
/// </summary>
public class LighterBehaviour : MonoBehaviour {
    public float Range = 3f;
    public float maxRange = 4f;

    private void OnEnable() {
        Singleton<LightController>.Instance.AddLight(this);
    }

    private void OnDisable() {
        if (Singleton<LightController>.Instance != null) {
            Singleton<LightController>.Instance.RemoveLight(this);
        }
    }
}
