/*
 * Shows an in-game tutorial the first time the player's collider enters this 2D trigger. The
 * component removes itself once it fires, or at Start if that tutorial was already seen; its
 * GameObject remains.
 */
using UnityEngine;

public class FrameTutorialTrigger : MonoBehaviour
{
    public FrameTutorialTypes type;

    private void Start()
    {
        if (!FrameTutorialController.Instance.CanShowTutorial(type))
        {
            Destroy(this);
        }
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        PlayerController pl = coll.gameObject.GetComponent<PlayerController>();
        if (pl != null)
        {
            FrameTutorialController.Instance.TryShowIngameTutorial(type);
            Destroy(this);
        }
    }
}
