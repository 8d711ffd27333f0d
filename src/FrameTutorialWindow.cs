/*
 * Shows a horizontally scrolling sequence of tutorial frames with page dots and pauses the game
 * while open. Show queues the frame types. ShowCoroutine fades the window in using unscaled time,
 * and SpawnElementsCoroutine creates one element per frame, reusing pooled ones. The next button
 * and HorizontalScrollSnap move through the pages, and onScrollFinish keeps the lit dot in step.
 * Hide fades out, restores the time scale and deactivates the object. OnDisable then unloads the
 * sprites, returns elements to the pool and, for the first-game run, notifies
 * FrameTutorialController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FrameTutorialWindow : AbstractWindow<FrameTutorialWindow>
{
    /// <summary>
    /// Holds frame types waiting to be spawned. Show fills it, and SpawnElementsCoroutine drains it
    /// one type per rendered frame.
    /// </summary>
    private Queue<FrameTutorialTypes> framesList = new Queue<FrameTutorialTypes>();

    public GameObject counterPrefab;
    /// <summary>
    /// Holds the current page index; -1 means no page dots are in use, as set by DisableCounter.
    /// </summary>
    private int currentCounterIndex = -1;
    private bool isFirstGameTutorial;
    /// <summary>
    /// offCounters holds each dot's background and onCounters holds its highlighted child, paired
    /// by index. Awake seeds both from counterPrefab.
    /// </summary>
    public List<GameObject> offCounters = new List<GameObject>();
    public List<GameObject> onCounters = new List<GameObject>();

    public CanvasGroup CanvasGroup;
    public GameObject prefab;
    public ScrollRect scrollRect;
    public Transform elementsParent;
    public Transform disabledElementsParent;
    public GameObject nextButton;
    public Animation animation;
    /// <summary>
    /// elements are the frames currently shown under elementsParent. disabledElements are pooled
    /// frames kept under disabledElementsParent for reuse.
    /// </summary>
    private List<GameObject> elements = new List<GameObject>();
    private List<GameObject> disabledElements = new List<GameObject>();

    private Animator anim;

    private bool scrollingByHand;
    private bool scrolled;
    public HorizontalLayoutGroup layout;

    private IEnumerator ShowCoroutine(CanvasGroup CanvasGroup)
    {
        float t = 0;

        // Time.timeScale stays 0 while the window is open, so the fades advance with
        // unscaledDeltaTime. Hide's callback sets the time scale back to 1.
        Time.timeScale = 0;
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = true;
        PausePanel.SpeedRaiseUp = false;

        // While a loading screen is up, the fade is skipped. t starts at 1, so alpha and the In
        // animation jump to their end and the loop below does nothing once loading finishes.
        if (LoadingScreen.IS_LOADING_NOW)
        {
            t = 1f;
            CanvasGroup.alpha = Mathf.Lerp(0, 1, t);
            animation["In"].time = animation["In"].length*t;
        }

        while (LoadingScreen.IS_LOADING_NOW)
        {
            yield return null;
        }

        while (t < 1f)
        {
            CanvasGroup.alpha = Mathf.Lerp(0, 1, t);
            yield return null;
            // Adding twice the unscaled delta makes the fade last about half a second. At 60 fps,
            // t grows by about 0.033 per frame and reaches 1 after 30 frames.
            t += Time.unscaledDeltaTime*2;
            animation["In"].time = animation["In"].length * t;
        }

        CanvasGroup.interactable = true;
    }

    private IEnumerator HideCoroutine(CanvasGroup CanvasGroup, Action callback)
    {
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;

        float t = 0;

        while (t < 1f)
        {
            CanvasGroup.alpha = Mathf.Lerp(1, 0, t);
            yield return null;
            t += Time.unscaledDeltaTime*2;
            animation["Out"].time = animation["Out"].length*t;
        }

        // Interactable is restored before the callback deactivates the object, so the group is
        // ready the next time Show runs.
        CanvasGroup.interactable = true;
        callback();
    }

    public void Show(FrameTutorialTypes[] types, bool isFirstGameTutorial = true)
    {
        this.isFirstGameTutorial = isFirstGameTutorial;

        CanvasGroup.alpha = 0;
        gameObject.SetActive(true);

        // For one type or fewer, the dots are hidden; otherwise one dot is shown per type.
        EnableCounter(types.Length);

        foreach (var type in types)
        {
            framesList.Enqueue(type);
        }

        StartCoroutine(ShowCoroutine(CanvasGroup));
        StartCoroutine(SpawnElementsCoroutine());

        animation.Play("In");

        UIEvents.OnWindowShow.Call(gameObject);
    }

    private void Start()
    {
        // Padding of half the popup canvas width on each side and spacing of a full width separate
        // the pages. For example, a canvas 1080 wide gives 540 padding and 1080 spacing.
        int size = (int)InterfaceController.instance.popupCanvas.GetComponent<RectTransform>().sizeDelta.x;
        layout.padding.left = size / 2;
        layout.padding.right = size / 2;
        layout.spacing = size;
    }

    public void Show(FrameTutorialTypes type)
    {
        // A single in-game frame never counts as the first-game tutorial, so closing it leaves the
        // stored countdown unchanged.
        isFirstGameTutorial = false;

        CanvasGroup.alpha = 0;
        gameObject.SetActive(true);

        DisableCounter();

        framesList.Enqueue(type);

        StartCoroutine(ShowCoroutine(CanvasGroup));
        StartCoroutine(SpawnElementsCoroutine());

        animation.Play("In");

        UIEvents.OnWindowShow.Call(gameObject);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Listeners added in OnEnable are removed here, so each reactivation subscribes them only
        // once.
        scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
        scrollRect.GetComponent<HorizontalScrollSnap>().onScrollFinish -= OnOnScrollFinish;
        if (isFirstGameTutorial)
        {
            FrameTutorialController.Instance.OnHideFirstGameTutorial();
        }
        UnloadCurrentData();
    }

    private IEnumerator SpawnElementsCoroutine()
    {
        currentCounterIndex = 0;
        scrollRect.horizontalNormalizedPosition = 0;
       
        // A dot is lit only when more than one frame is queued, matching EnableCounter, which
        // hides the dots for a single frame.
        if (framesList.Count > 1)
        {
            SetCounter(0);
        }

        while (framesList.Any())
        {
            SpawnType(framesList.Dequeue());
            // One element is spawned per rendered frame, which spreads instantiation and sprite
            // loading over several frames.
            yield return null;
        }
    }

    private void SpawnType(FrameTutorialTypes type)
    {
        GameObject currentElement = null;

        // Pooled elements are reused first, and a new prefab instance is made only when the pool
        // is empty.
        if (disabledElements.Any())
        {
            currentElement = disabledElements[0].gameObject;
            disabledElements.RemoveAt(0);
        }
        else
        {
            currentElement = Instantiate(prefab);
        }

        currentElement.transform.SetParent(elementsParent);
        // SetParent keeps the world transform by default, so the local scale is reset to one after
        // the move.
        currentElement.transform.localScale = Vector3.one;

        currentElement.SetActive(true);

        var text = LanguageManager.Instance.GetTextValue("UI.FrameTutorial.Text." + type);
        var name = LanguageManager.Instance.GetTextValue("UI.FrameTutorial.Name." + type);
        Sprite sprite = FrameTutorialController.Instance.LoadTutorialFromResources(type);

        currentElement.GetComponent<FrameTutorialWindowElement>().Init(name, text, sprite);

        elements.Add(currentElement);
    }

    private void SetCounter(int i)
    {
        currentCounterIndex = i;
        onCounters.ForEach(o => o.SetActive(false));
        // Every dot is turned off and only the one at i is lit, so i must be lower than the number
        // of dots.
        onCounters[i].SetActive(true);
    }

    private void ShowNextFrame()
    {
        scrollRect.GetComponent<HorizontalScrollSnap>().StartSnap(currentCounterIndex);
    }

    public void OnNextFrameButtonClick()
    {
        // elementsParent holds only shown frames, because pooled ones are moved away. With three
        // frames, the index goes 0, 1, 2, and the next press makes it 3, equal to childCount, so
        // the window hides instead of snapping.
        currentCounterIndex++;
        if (currentCounterIndex == elementsParent.childCount)
        {
            Hide();
        }
        else
        {
            ShowNextFrame();
        }
    }

    public override void Hide()
    {
		animation.Play("Out");
        UIEvents.OnWindowHide.Call(gameObject);

        StartCoroutine(HideCoroutine(CanvasGroup, () =>
        {
            // These steps run after the fade-out finishes. Deactivating the object triggers
            // OnDisable, which unloads the frames.
            Time.timeScale = 1;
            PausePanel.SpeedRaiseUp = true;
            gameObject.SetActive(false);
        }));
    }

    protected override void ContinueShow()
    {
    }

    private void UnloadCurrentData()
    {
        foreach (var element in elements)
        {
            var elem = element.GetComponent<FrameTutorialWindowElement>();
            // The Image releases its sprite before the asset is unloaded through the controller.
            // The element is then deactivated and moved to the pool.
            var backupSprite = elem.image.sprite;
            elem.image.sprite = null;
            FrameTutorialController.Instance.UnloadData(backupSprite);
            elem.gameObject.SetActive(false);
            elem.transform.SetParent(disabledElementsParent);
            disabledElements.Add(elem.gameObject);
        }

        elements.Clear();
        framesList.Clear();
        // Frees Resources assets that no longer have any references after the sprites are
        // released.
        Resources.UnloadUnusedAssets();
    }

    protected override void OnForceClose()
    {
    }

    private void OnApplicationPause(bool pause)
    {
    }

    private void EnableCounter(int count)
    {
        if (count <= 1)
        {
            DisableCounter();
            return;
        }

        // Missing dots are cloned from counterPrefab under the same parent. Each clone's first
        // child is the dot background, and that child's first child is its lit mark.
        if (offCounters.Count < count)
        {
            int toAdd = count - offCounters.Count;
            for (int i = 0; i < toAdd; i++)
            {
                var add = Instantiate(counterPrefab, counterPrefab.transform.parent);
                add.SetActive(true);
                offCounters.Add(add.transform.GetChild(0).gameObject);
                onCounters.Add(add.transform.GetChild(0).GetChild(0).gameObject);
            }
        }

        for (int i = 0; i < count; i++)
        {
            offCounters[i].transform.parent.gameObject.SetActive(true);
        }

        // Dots left over from an earlier, longer sequence are hidden.
        for (int i = count; i < offCounters.Count; i++)
        {
            offCounters[i].transform.parent.gameObject.SetActive(false);
        }

        onCounters.ForEach(o => o.SetActive(false));
        currentCounterIndex = 0;
    }

    private void DisableCounter()
    {
        currentCounterIndex = -1;
        offCounters.ForEach(o => o.transform.parent.gameObject.SetActive(false));
        onCounters.ForEach(o => o.SetActive(false));
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // The prefab itself serves as the first dot, so both lists start with one pair before any
        // clone is made.
        offCounters.Add(counterPrefab.transform.GetChild(0).gameObject);
        onCounters.Add(counterPrefab.transform.GetChild(0).GetChild(0).gameObject);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        scrollRect.GetComponent<HorizontalScrollSnap>().onScrollFinish += OnOnScrollFinish;
    }

    private void OnOnScrollFinish(int i)
    {
        SetCounter(i);
    }

    private void OnScrollValueChanged(Vector2 normalizedPosition)
    {
        // A drag counts as a swipe only if, while the user is dragging, the horizontal position
        // goes beyond 0.01, that is, away from the very start. OnEndDrag then plays the swipe
        // sound once.
        if (normalizedPosition.x > 0.01f && scrollingByHand)
        {
            scrolled = true;
        }
    }

    public void OnStartDrag(BaseEventData data)
    {
        scrolled = false;
        scrollingByHand = true;
    }

    public void OnEndDrag(BaseEventData eventData)
    {
        if (scrolled)
        {
            SoundsController.instance.PlaySoundUI(AudioTypes.SWIPE);
        }
        scrolled = false;
        scrollingByHand = false;
    }
}
