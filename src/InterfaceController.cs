/*
 * Shows and hides the top and bottom HUD panels through animators that share a "Switch" trigger.
 * Hidden flags make repeated requests no-ops. It also tracks which windows are open.
 * SetActiveBackGroundElements stores a one-shot callback, which OnAnimationFinish runs when
 * InterfacePanel reports that the top panel has left its "Hide" state. When no callback is
 * pending, that same report reshows the kennel trigger if nothing blocks it. Forced variants jump
 * straight to the "Shown" or "Hidden" states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class InterfaceController : MonoBehaviour {

    public Animator topPanel;
    public Animator bottomPanel;
    /// <summary>
    /// The top panel starts hidden and the bottom one shown; Start shows the top panel when the
    /// player is awake and alive.
    /// </summary>
    bool topHided = true;
    bool bottomHided = false;
    public UniversalAlertWindow UniversalAlertWindow;

    public MultipleTrigger kennelTrigger;

    public static InterfaceController instance;

    public Transform uiArrowsParent;
    public CanvasGroup uiArrowsParentAlphaGroup;
    public NoGoldCloudBehaviour noGoldCloud;
    public Canvas mainUiCanvas;
    public Canvas popupCanvas;

    public RectTransform stickerTutorialArrow;

    public event System.Action OnOpenWindow;
    public event System.Action OnCloseWindow;
    public event System.Action OnOpenedWindowHide;
    System.Action _callback;

    /// <summary>
    /// The same window can be added more than once; each close removes one occurrence.
    /// </summary>
    private List<GameObject> openedWindows = new List<GameObject>();

	public InterfacePanel TopInterfacePanel;
	public Transform trashUITransform;
	public void ShowTutorialArrow(StickerTutorial sticker) {
        stickerTutorialArrow.gameObject.SetActive(true);
        // The arrow is offset by both the sticker's anchored position and its parent's.
        stickerTutorialArrow.anchoredPosition = sticker.GetComponent<RectTransform>().anchoredPosition + sticker.transform.parent.GetComponent<RectTransform>().anchoredPosition;
    }

    void Awake()
    {
        UniversalAlertWindow.gameObject.SetActive(true);


    }

    void OnEnable()
    {
        instance = this;
    }

    public void ForceHide() {
        
    }

    System.Action callback {
        get {
            return _callback;
        }
        set {
            _callback = value;
        }
    }

    /// <summary>
    /// The callback replaces any earlier pending one and runs at most once, from OnAnimationFinish.
    /// </summary>
    public void SetActiveBackGroundElements(bool value, System.Action callback = null)
    {
        this.callback = callback;
        if (value)
        {
            TopPanelShow();
        }
        else
        {
            TopPanelHide();
        }
        if (value)
        {
            DownPanelShow();
        }
        else
        {
            DownPanelHide();
        }
    }
    public void OnAnimationFinish()
    {
        if (callback != null)
        {
            // The callback is cleared before it is invoked, so a callback that registers a new one
            // through SetActiveBackGroundElements is not wiped afterwards.
            System.Action finished = callback;
            callback = null;
            finished();
        }
        else
        {
            // With no callback pending, the kennel trigger reappears only when no window is open,
            // it was triggered, and the player is awake and alive.
            if (!IsAnyWindowsOpened() && kennelTrigger != null && kennelTrigger.triggered && (SleepController.Instance == null || !SleepController.Instance.IsSleeping) && DeathContoller.Instance.IsAlive)
            {
                kennelTrigger.Show();
            }

            
        }
    }
	// Use this for initialization
	void Start () {
		if (SleepController.Instance != null) {
			if(SleepController.Instance.IsSleeping)
				uiArrowsParentAlphaGroup.alpha = 0;
			else
				uiArrowsParentAlphaGroup.alpha = 1;
		}
        if ((SleepController.Instance == null || !SleepController.Instance.IsSleeping) && DeathContoller.Instance.IsAlive)
        {
            topHided = false;
            topPanel.Play("Shown");
            // Update with deltaTime applies the "Shown" state in this frame rather than the next.
            topPanel.Update(Time.deltaTime);
        }


        // The drag threshold scales with the popup canvas: factor 2 gives 10 pixels, while 1.5 is
        // truncated to 1 and gives 5.
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = 5 * (int)instance.popupCanvas.scaleFactor;
    }

    public void RegisterOpenedValue (GameObject go, bool value) {
        if (value) {
            openedWindows.Add(go);
            if (OnOpenWindow != null) {
                OnOpenWindow.Invoke();
            }
        } else {
            if (openedWindows.Contains(go)) {
                openedWindows.Remove(go);
            }

            if (OnCloseWindow != null) {
                OnCloseWindow.Invoke();
            }
        }
        // Every open or close is reported to the auto-sleep controller with false.
        VegetableAutoSleepController.instance.RegisterAction(false);
    }

    public bool IsAnyWindowsOpened () {
        // Also counts as open while the top panel animator plays "Hide" forwards (speed above 0).
        return openedWindows.Any() || (topPanel.GetCurrentAnimatorStateInfo(0).IsName("Hide") && topPanel.GetCurrentAnimatorStateInfo(0).speed > 0);
    }

    public GameObject GetAnyWindowOpen() {
        return openedWindows.FirstOrDefault();
    }

    void OnApplicationPause(bool value)
    {

        // When pausing cannot cause sleep, the top panel is force-shown only if the social window
        // is open. Otherwise the bottom panel is force-shown while the player is alive.
        if (!SleepController.CanSleepOnPause())
        {
            if (value && SocialWindowsController.instance.IS_SOCIAL_OPENED)
            {
                TopPanelShow(true);
            }
        }
        else
        {
        if (value &&  DeathContoller.Instance.IsAlive)
        {
            DownPanelShow(true);
        }
        }



    }

    /// <summary>
    /// The forced path jumps to "Hidden", drops the callback and stops InterfacePanel listening
    /// only if the panel was already hidden; it then returns because topHided is now true. The
    /// normal path fires "Switch" once and starts listening for the end of the hide animation.
    /// </summary>
    public void TopPanelHide(bool force = false) {
        if (force) {
            callback = null;
            topPanel.Play("Hidden");
            topPanel.Update(Time.deltaTime);
			if (topHided) {
				TopInterfacePanel.StopListen ();
			}
            topHided = true;
        }
        if (topHided)
            return;
        topHided = true;
		if (!force) {
			topPanel.SetTrigger ("Switch");
			TopInterfacePanel.StartListen ();
		}
    }

    public void TopPanelShow(bool force = false)
    {
        if (!topHided)
            return;
		topHided = false;
		if (force) {
			callback = null;
			topPanel.Play("Shown");
			topPanel.Update (Time.deltaTime);
		} else {
			topPanel.SetTrigger ("Switch");
		}
    }

    /// <summary>
    /// The forced path stops the animator before jumping to "Hidden"; the normal path fires
    /// "Switch".
    /// </summary>
    public void DownPanelHide(bool force = false)
    {
        if (bottomHided)
            return;
        bottomHided = true;
        if (force)
        {
            bottomPanel.Stop();
            bottomPanel.Play("Hidden");
            bottomPanel.Update(Time.deltaTime);
        }
        else
            bottomPanel.SetTrigger("Switch");
    }
    /// <summary>
    /// The forced path ignores bottomHided and replays "Shown" even when the panel is already
    /// visible.
    /// </summary>
    public void DownPanelShow(bool force = false)
    {
        if (force)
        {
            callback = null;
            bottomPanel.Play("Shown");
            bottomPanel.Update(Time.deltaTime);
            bottomHided = false;
            return;
        }
        if (!bottomHided)
            return;
        bottomHided = false;
        bottomPanel.SetTrigger("Switch");
    }
}

public class InterfacePanel : MonoBehaviour
{
    public bool listenEndHide = false;
    public Animator animator;
    private bool ChangeWaitEndAnimation = true;//подождать окончания анимации
    string hidestring = "Hide";
    /// <summary>
    /// With an animator, this reflects whether it is in "Hide"; without one, the flag just toggles.
    /// </summary>
    public void SetWaitEndAnimation()
    {
        if (animator != null)
            ChangeWaitEndAnimation = animator.GetCurrentAnimatorStateInfo(0).IsName(hidestring);
        else
            ChangeWaitEndAnimation = !ChangeWaitEndAnimation;
    }

    /// <summary>
    /// Once listening, it waits for the animator to leave "Hide", then reports once and stops
    /// listening.
    /// </summary>
    void Update()
    {
        if (listenEndHide)
        {

            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(hidestring))
            {
                listenEndHide = false;
                OnEndAnimationFixed();
            }

        }
    }
    /// <summary>
    /// Runs 0.1 s after StartListen. If the animator is not in "Hide" by then, listening never
    /// starts and no finish is reported.
    /// </summary>
    void StartListenDelayed()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(hidestring))
        {
            listenEndHide = true;
        }

    }

    public void StopListen()
    {
        this.listenEndHide = false;
		CancelInvoke ("StartListenDelayed");
    }
    public void StartListen()
    {
		Invoke ("StartListenDelayed", 0.1f);
    }

    public void OnEndAnimation()
    {
    }

    public void OnEndAnimationFixed()
    {
		if (InterfaceController.instance != null) {
			InterfaceController.instance.OnAnimationFinish ();
		}
    }
}
