/*
 * A window showing a daily quest, with target rows and a time-left text. Hide stops its
 * coroutines, fires the "Hide" trigger and deactivates the object 0.6 seconds later. Show is
 * empty, and unlike the completion window this is a plain MonoBehaviour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowDailyQuestController : MonoBehaviour
{
    public static ShowDailyQuestController Instance;
    #region publicObjects
    public GameObject TargetPanel;
    public QuestTargetController[] TargetsControllers;
    #endregion
    #region privateObjects
    Animator animator;
    public Text TimeLeftText;
    #endregion
    public ShowDailyQuestController()
    {
        // Instance is set in the constructor, so it holds the most recently constructed window.
        Instance = this;
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Awake throws without an Animator, because Hide calls SetTrigger on it.
        if(animator == null)
        {
            throw new NullReferenceException("Animator");
        }
    }


    public void OKButton()
    {
        Hide();
    }

    public void Show()
    {
    }

    public void Hide()
    {
        // Coroutines are stopped first, so none keeps running during the 0.6 second close.
        StopAllCoroutines();
        animator.SetTrigger("Hide");
        Invoke("Disable", .6f);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
