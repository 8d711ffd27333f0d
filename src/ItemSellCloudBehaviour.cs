/*
 * Plays the cloud animation when any 2D collider enters its trigger and the reverse animation when
 * one exits. Showing is skipped while the bag holds items, but hiding always plays.
 */
using UnityEngine;

public class ItemSellCloudBehaviour : MonoBehaviour {

    public Animator anim;

    public void HideAndDisable()
    {
        Hide();
    }

    public virtual void OnTriggerEnter2D(Collider2D other) {
        Show();
    }
    public virtual void OnTriggerExit2D(Collider2D other) {
        Hide();
    }

    public void Hide() {
        anim.Play("CloudAnimReverse");
    }
    public void Show() {
        if (BagController.Instance.HaveItems()) {
            return;
        }

        anim.gameObject.SetActive(true);
        anim.Play("CloudAnim");
    }
}
