/*
 * Toggles a Spine sticker open and closed on each Click, switching the skeleton between the "In"
 * and "Out" animations and playing the matching sound. Start hides the listed attachments and
 * marks the sticker closed, so the first Click opens it, restores the "Place" attachment and shows
 * the content.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class SpineTopSticker : MonoBehaviour
{
    public SkeletonAnimation SkeletonAnimation;
    public Animator animator;
    public List<string> disableToDIsable;
    public GameObject content;
    bool isOpened = true;

    // Start is called before the first frame update
    void Start()
    {
        disableToDIsable.ForEach((s) =>
        {
            // Each string names a slot; a null attachment hides it.
            SkeletonAnimation.skeleton.SetAttachment(s, null);
        });

        if (isOpened)
        {
            isOpened = false;
        }
    }

    private void OnEnable()
    {
    }


    public void Click()
    {
        if (isOpened)
        {
            isOpened = false;
            SkeletonAnimation.AnimationName = "Out";
            SoundsController.instance.PlaySoundSecondary(AudioTypes.STICKER_CLOSE);
        }
        else
        {
            isOpened = true;
            SkeletonAnimation.AnimationName = "In";
            SoundsController.instance.PlaySoundSecondary(AudioTypes.STICKER_OPEN);
            // Steps the skeleton once so "In" is applied before the attachment is set.
            SkeletonAnimation.Update(Time.deltaTime);
            SkeletonAnimation.skeleton.SetAttachment("Place", "png/Place");

            content.SetActive(true);
        }
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        // Resets to closed, so the first Click after Enable opens again.
        isOpened = false;
        SkeletonAnimation.skeleton.SetAttachment("Place", null);
        content.SetActive(false);
        gameObject.SetActive(false);
    }
}
