using UnityEngine;

/// <summary>
/// A zone (the kennel) whose buttons show while the dog is inside. triggered follows the dog;
/// Show and Hide switch the zone's UI and move a kennel tutorial's arrow onto it and back.
/// </summary>
public class MultipleTrigger : MonoBehaviour {
    public GameObject[] objects;

    public bool triggered { get; private set; }

    public bool isShowed { get; private set; }

    public void Show() {
        this.isShowed = true;
        foreach (GameObject go in this.objects) {
            go.SetActive(true);
        }
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OnKennel();
        }
    }

    public void Hide() {
        this.isShowed = false;
        foreach (GameObject go in this.objects) {
            go.SetActive(false);
        }
        if (IngameTutorial.instance != null) {
            IngameTutorial.instance.OffKennel();
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() == null) {
            return;
        }
        this.triggered = true;
        if (DeathContoller.Instance.IsAlive && !SleepController.Instance.IsSleeping) {
            Show();
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if (other.GetComponent<PlayerController>() == null) {
            return;
        }
        this.triggered = false;
        Hide();
    }
}
