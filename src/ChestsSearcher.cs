using UnityEngine;

/// <summary>
/// On the dog: chestIsNear is true while a closed chest lies within radius.
/// </summary>
public class ChestsSearcher : MonoBehaviour {
    public float radius = 3f;
    public bool chestIsNear;

    void Update() {
        ChestController chests = Singleton<ChestController>.Instance;
        this.chestIsNear = chests != null && chests.GetNearestClosedBox(transform.position, this.radius) != null;
    }
}
