using UnityEngine;

/// <summary>
/// The bush or tree zone: while the dog is inside, peeing counts towards the tree quest.
/// </summary>
public class QuestBushTrigger : MonoBehaviour {
    public static bool triggered;

    void OnTriggerEnter2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() != null) {
            triggered = true;
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() != null) {
            triggered = false;
        }
    }
}
