/*
 * Switches a sticker from its uncompleted image to its completed image and reveals the complete
 * button. Each time the object is enabled, it resets to uncompleted and starts ChangeStatus.
 */
using UnityEngine;

public class StickerChanger : MonoBehaviour {

    public GameObject completeButton;
    public GameObject completedImage;
    public GameObject uncompleted;

    public Animator animator;
    
    public void Change()
    {
        completeButton.SetActive(true);
        // Advancing the freshly activated animator by one frame makes its first pose show at once.
        completeButton.GetComponent<Animator>().Update(Time.deltaTime);
        
        uncompleted.SetActive(false);
        completedImage.SetActive(true);
    }

    public void Close()
    {
        transform.parent.gameObject.SetActive(false);
    }
    
    void OnEnable()
    {
        uncompleted.SetActive(true);
        completedImage.SetActive(false);
        
        animator.Play("ChangeStatus");
        // Update(0) applies ChangeStatus's first frame immediately, with no visible delay.
        animator.Update(0f);
    }
}
