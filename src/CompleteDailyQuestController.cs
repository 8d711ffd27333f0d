/*
 * A daily-quest completion window that closes by firing the Animator's "Hide" trigger and
 * deactivating its object 0.6 seconds later. Deactivation runs OnDisable, which calls the base
 * OnDisable and then OnHide. Show and ContinueShow are empty overrides.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CompleteDailyQuestController : AbstractWindow<CompleteDailyQuestController>
{
    public static CompleteDailyQuestController Instance;
    #region publicObjects
    public GameObject TargetPanel;
    public QuestTargetController[] TargetsControllers;
    #endregion
    #region privateObjects
    Animator animator;
    #endregion
    public CompleteDailyQuestController()
    {
        // Instance is set in the constructor, so it holds the most recently constructed window.
        Instance = this;
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Awake throws when no Animator is attached, because Hide calls SetTrigger on it.
        if(animator == null)
        {
            throw new NullReferenceException("Animator");
        }
    }


    public void OKButton()
    {
        Hide();
    }

    public override void Show()
    {
    }

    public override void Hide()
    {
        base.Hide();
        animator.SetTrigger("Hide");
        // The 0.6 second delay lets the Hide animation play before Disable deactivates the object.
        Invoke("Disable", .6f);
    }

    protected override void ContinueShow()
    {
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        OnHide();
    }
}
