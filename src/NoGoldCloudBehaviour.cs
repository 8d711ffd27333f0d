using UnityEngine;

/// <summary>
/// The "not enough gold" cloud. It hides itself after showTime seconds; while it is up, the death
/// screen does not open the shop.
/// </summary>
public class NoGoldCloudBehaviour : MonoBehaviour {
    public float showTime = 2f;

    public void Show() {
        gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
