/*
 * Runs a one-at-a-time in-game tutorial sequence. Each tutorial type has a state in a dictionary,
 * and a FINISHED state is also written to PlayerPrefs under the enum name, so it survives
 * restarts. Game events such as running, eating, selling the bag, kennel enter and exit, TNT use
 * and explosion, death and sleep call into the singleton, which starts, advances, resets or
 * finishes the single active entry. Starting an entry shows its localized text, its world arrow
 * and a screen pointer; finishing or resetting hides them. CheckOtherTutorials chooses the next
 * tutorial: first the story chain, then need-based tutorials driven by the food, energy, bag and
 * fear bars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class IngameTutorial : ExEvent.EventBehaviour
{
    /// <summary>
    /// Set in Start. While it is null, the static entry points do nothing, return false, or answer
    /// from PlayerPrefs alone.
    /// </summary>
    public static IngameTutorial instance;
    private const string FOOD_KEY = "TutorialFirstFood";

    public TutorialText text;
    /// <summary>
    /// Entries are configured per tutorial type. StartTutorialNS takes the first entry whose type
    /// matches, so any later entry with the same type is never used.
    /// </summary>
    public IngameTutorailEntry[] tutorial;
    /// <summary>
    /// The single active entry. While it is non-null, StartTutorialNS refuses to start any other
    /// tutorial.
    /// </summary>
    private IngameTutorailEntry _currentTutorial;

    /// <summary>
    /// A type with no key here counts as NOT_STARTED. Only FINISHED is persisted, so STARTED and
    /// the stage states exist only for the current session.
    /// </summary>
    private Dictionary<IngameTutorialTypes, IngameTutorialState> keys = new Dictionary<IngameTutorialTypes, IngameTutorialState>();

    public BeaconFlagBehaviour tutorialArrowForScreen;

    public ItemPanelController inventory;
    public InventoryTutorialArrow inventoryArrow;
    public Canvas inventoryCanvas;
    public AbstractItem tnt;
    private int tntIndex;

    /// <summary>
    /// Raised when the STONE tutorial finishes or resets. Nothing in this class clears it.
    /// </summary>
    public bool refreshInventory;

    public MultipleTrigger kennel;

    private IngameTutorailEntry currentTutorial {
        set {
            _currentTutorial = value;
        }
        get {
            return _currentTutorial;
        }
    }

    void Start () {
        instance = this;

        // Rebuilds progress at load: a PlayerPrefs key named after an enum value marks that
        // tutorial FINISHED. Every other type stays absent and therefore reads as NOT_STARTED.
        foreach (IngameTutorialTypes key in (IngameTutorialTypes[])Enum.GetValues(typeof(IngameTutorialTypes))) {
            if (PlayerPrefs.HasKey(key.ToString())) {
                keys.Add(key, IngameTutorialState.FINISHED);
            }
        }
    }

    [ExEvent.ExEventHandler(typeof(UIEvents.OnWindowShow), false)]
    public virtual void OnFrameTutorialShow(UIEvents.OnWindowShow e) {
        if (e.type.GetComponent<FrameTutorialWindow>() == null) {
            return;
        }

        // Fully transparent text hides the tutorial message behind the frame tutorial window
        // without deactivating it. The hide handler below restores white.
        text.text.color = new Color(0f, 0f, 0f, 0f);
    }

    [ExEvent.ExEventHandler(typeof(UIEvents.OnWindowHide), false)]
    public virtual void OnFrameTutorialHide(UIEvents.OnWindowHide e) {
        if (e.type.GetComponent<FrameTutorialWindow>() == null) {
            return;
        }

        text.text.color = Color.white;
    }

    public void OnLoadFinish () {
        CheckOtherTutorials();
    }

    /// <summary>
    /// Hides the text and clears the active entry so CheckOtherTutorials can start the next one. An
    /// unfinished TNT_MOVE is kept active instead.
    /// </summary>
    void FinishTutorialDelayed() {
        text.gameObject.SetActive(false);
        if (currentTutorial == null) {
            return;
        }

        if (currentTutorial.type == IngameTutorialTypes.TNT_MOVE && GetKey(IngameTutorialTypes.TNT_MOVE) != IngameTutorialState.FINISHED) {
            return;
        }

        currentTutorial = null;
        CheckOtherTutorials();
    }

    IngameTutorialState GetKeyNonStatic (IngameTutorialTypes key) {
        if (keys.ContainsKey(key)) {
            return keys[key];
        }

        return IngameTutorialState.NOT_STARTED;
    }

    /// <summary>
    /// With no instance, only PlayerPrefs is consulted, so the result can only be FINISHED or
    /// NOT_STARTED, never an intermediate stage.
    /// </summary>
    public static IngameTutorialState GetKey (IngameTutorialTypes key) {
        if (instance == null) {
            if (PlayerPrefs.HasKey(key.ToString())) {
                return IngameTutorialState.FINISHED;
            }

            return IngameTutorialState.NOT_STARTED;
        }

        return instance.GetKeyNonStatic(key);
    }

    public static void StartTutorial (IngameTutorialTypes key) {
        if (instance != null) {
            instance.StartTutorialNS(key);
        }
    }

    /// <summary>
    /// True only while STONE is the active tutorial.
    /// </summary>
    public bool BlockDog () {
        return currentTutorial != null && currentTutorial.type == IngameTutorialTypes.STONE;
    }

    void OnApplicationPause(bool pause) {
        if (pause) {
            text.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The early guards are: another tutorial already active, this one finished, player dead,
    /// player sleeping. Any of them makes the call a no-op with no state change, so it can simply
    /// be retried later.
    /// </summary>
    void StartTutorialNS (IngameTutorialTypes key) {
        if (currentTutorial != null) {
            return;
        }

        if (GetKey(key) == IngameTutorialState.FINISHED) {
            return;
        }

        if(DeathContoller.Instance!=null && !DeathContoller.Instance.IsAlive)
            return;

        if (SleepController.Instance != null && SleepController.Instance.IsSleeping)
            return;

        // STONE starts only when the player is at y -0.3 or lower; above that the request is
        // ignored.
        if (key == IngameTutorialTypes.STONE && PlayerController.Instance.transform.position.y > -0.3f) {
            return;
        }

        if (key == IngameTutorialTypes.STONE) {
            foreach (InventoryElement element in InventoryItemsController.Instance.itemPanelController.elements) {
                element.TempInitForTutorial();
            }
        }

        if (key == IngameTutorialTypes.STONE) {
            DogBehaviour.instance.inputIgnore = true;
        }

        // Marks the type STARTED in memory only; PlayerPrefs is written only when the state
        // reaches FINISHED.
        keys[key] = IngameTutorialState.STARTED;
        currentTutorial = tutorial.FirstOrDefault((entry) => {
            return entry.type == key;
        });

        if (!string.IsNullOrEmpty(currentTutorial.text)) {
            text.gameObject.SetActive(true);
            text.text.text = LanguageManager.Instance.GetTextValue(currentTutorial.text);
            text.StartScale();

            // If a frame tutorial window is already open, the new text starts transparent,
            // matching OnFrameTutorialShow.
            if (FrameTutorialWindow.Instance != null && FrameTutorialWindow.Instance.gameObject.activeInHierarchy) {
                text.text.color = new Color(0f, 0f, 0f, 0f);
            }
        }

        // MOVE uses text only, with no arrows and no screen pointer.
        if (key == IngameTutorialTypes.MOVE) {
            return;
        }

        // Kennel tutorials have two stages. If the kennel is already showing, the code jumps
        // straight to the second arrow and SECOND_STAGE; otherwise the first arrow shows and
        // OnKennel advances later.
        if (currentTutorial.isKennelTutorial) {
            if (kennel.isShowed) {
                currentTutorial.secondArrow.SetActive(true);
                // Update(0) makes the arrow's animator evaluate its current state at once, before
                // the next frame.
                currentTutorial.secondArrow.transform.GetChild(0).GetComponent<Animator>().Update(0f);
                SetKey(currentTutorial.type, IngameTutorialState.SECOND_STAGE);
            } else {
                currentTutorial.arrow.SetActive(true);
                currentTutorial.arrow.transform.GetChild(0).GetComponent<Animator>().Update(0f);
            }
        } else if (currentTutorial.arrow != null) {
            currentTutorial.arrow.SetActive(true);
            currentTutorial.arrow.transform.GetChild(0).GetComponent<Animator>().Update(0f);
        }

        // The screen pointer is parented to the first arrow even when only the second arrow is
        // visible.
        if (currentTutorial.arrow != null) {
            tutorialArrowForScreen.gameObject.SetActive(true);
            tutorialArrowForScreen.Parent = currentTutorial.arrow.gameObject;
        }
    }

    /// <summary>
    /// Death resets rather than finishes the active tutorial, so it returns to NOT_STARTED and can
    /// run again.
    /// </summary>
    public void OnDeath () {
        if (currentTutorial != null) {
            ResetTutorial(currentTutorial.type);
        }
    }

    public static void ResetTutorial (IngameTutorialTypes key) {
        if (instance != null) {
            instance.ResetTutorialST(key);
        }
    }

    /// <summary>
    /// Ignores a key that is not the active tutorial, is already FINISHED, or is in THIRD_STAGE.
    /// </summary>
    void ResetTutorialST (IngameTutorialTypes key) {
        if (currentTutorial == null || currentTutorial.type != key || GetKey(key) == IngameTutorialState.FINISHED) {
            return;
        }

        if (currentTutorial != null && GetKey(key) == IngameTutorialState.THIRD_STAGE) {
            return;
        }

        if (currentTutorial.type == IngameTutorialTypes.STONE) {
            if (GetKey(IngameTutorialTypes.STONE) == IngameTutorialState.THIRD_STAGE) {
                return;
            }

            // Gives back dog input, which StartTutorialNS blocked for STONE, and raises the
            // inventory refresh flag.
            DogBehaviour.instance.inputIgnore = false;
            refreshInventory = true;
        }

        // NOT_STARTED makes the tutorial eligible again for CheckOtherTutorials or a later
        // StartTutorial.
        keys[key] = IngameTutorialState.NOT_STARTED;
        tutorialArrowForScreen.gameObject.SetActive(false);
        if (currentTutorial.arrow != null) {
            currentTutorial.arrow.SetActive(false);
        }
        if (currentTutorial.secondArrow != null) {
            currentTutorial.secondArrow.SetActive(false);
        }

        // Text scales out, and clearing the active entry lets another tutorial start.
        text.StartReverseScale();
        currentTutorial = null;
    }

    public static bool FinishTutorial (IngameTutorialTypes type) {
        if (instance == null) {
            return false;
        }

        return instance.FinishTutorialST(type);
    }

    /// <summary>
    /// Returns true only when key is the active tutorial. currentTutorial is left set here, so no
    /// other tutorial starts until something clears it, as FinishTutorialDelayed does.
    /// </summary>
    bool FinishTutorialST (IngameTutorialTypes key) {
        if (currentTutorial == null) {
            return false;
        }

        if (currentTutorial.type != key) {
            return false;
        }

        if (currentTutorial.type == IngameTutorialTypes.STONE) {
            DogBehaviour.instance.inputIgnore = false;
            refreshInventory = true;
        }

        // Finishing GO_TO_DIG_PLACE hands control to the frame-based dig tutorial.
        if (currentTutorial.type == IngameTutorialTypes.GO_TO_DIG_PLACE) {
            FrameTutorialController.Instance.ShowDigTutorial();
        }

        // SetKey with FINISHED also saves the key to PlayerPrefs.
        SetKey(key, IngameTutorialState.FINISHED);
        tutorialArrowForScreen.gameObject.SetActive(false);
        if (currentTutorial.arrow != null) {
            currentTutorial.arrow.SetActive(false);
        }
        if (currentTutorial.secondArrow != null) {
            currentTutorial.secondArrow.SetActive(false);
        }

        inventoryArrow.gameObject.SetActive(false);

        text.StartReverseScale();
        return true;
    }

    /// <summary>
    /// MOVE, FIRST_COMICS and GO_TO_DIG_PLACE run in that order, each needing the previous one
    /// FINISHED, and each branch returns after trying. The need tutorials follow in the order food,
    /// energy, bag, fear. Example: food 0.1 and energy 0.05 start FOOD and stop there, but if FOOD
    /// is already finished, StartTutorial does nothing, the entry stays null and SLEEP is tried.
    /// </summary>
    public void CheckOtherTutorials () {
        if (currentTutorial != null) {
            return;
        }

        if (GetKey(IngameTutorialTypes.MOVE) == IngameTutorialState.NOT_STARTED) {
            StartTutorial(IngameTutorialTypes.MOVE);
            return;
        }

        if (GetKey(IngameTutorialTypes.MOVE) == IngameTutorialState.FINISHED && GetKey(IngameTutorialTypes.FIRST_COMICS) == IngameTutorialState.NOT_STARTED) {
            StartTutorial(IngameTutorialTypes.FIRST_COMICS);
            return;
        }

        if (GetKey(IngameTutorialTypes.FIRST_COMICS) == IngameTutorialState.FINISHED && GetKey(IngameTutorialTypes.GO_TO_DIG_PLACE) == IngameTutorialState.NOT_STARTED) {
            StartTutorial(IngameTutorialTypes.GO_TO_DIG_PLACE);
            return;
        }

        // Thresholds: food or energy at 0.15 or below, bag at 1 or above, fear below 0.2.
        if (FoodController.Instance.Bar.Value <= 0.15f) {
            StartTutorial(IngameTutorialTypes.FOOD);
        }

        if (currentTutorial != null) {
            return;
        }

        if (EnergyController.Instance.Bar.Value <= 0.15f) {
            StartTutorial(IngameTutorialTypes.SLEEP);
        }

        if (currentTutorial != null) {
            return;
        }

        if (BagController.Instance.BagBar.Value >= 1f) {
            StartTutorial(IngameTutorialTypes.BAG);
        }

        if (currentTutorial != null) {
            return;
        }

        if (ScareController.Instance.Bar.Value < 0.2f) {
            StartTutorial(IngameTutorialTypes.FEAR);
        }
    }

    public void OnAutoEat () {
        if (GetKeyNonStatic(IngameTutorialTypes.FOOD) == IngameTutorialState.STARTED) {
            FinishTutorial(IngameTutorialTypes.FOOD);
        }
    }

    /// <summary>
    /// Marks FOOD FINISHED without going through FinishTutorial, so only the arrow is hidden. The
    /// text, the screen pointer and currentTutorial stay as they are.
    /// </summary>
    public void OnStartAutoFood () {
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.FOOD) {
            currentTutorial.arrow.SetActive(false);
            SetKey(IngameTutorialTypes.FOOD, IngameTutorialState.FINISHED);
        }
    }

    /// <summary>
    /// Adding and then assigning covers both a new key and an existing one. FINISHED is stored as 1
    /// under the enum name, which Start and GetKey detect with HasKey.
    /// </summary>
    public static void SetKey (IngameTutorialTypes key, IngameTutorialState value) {
        if (!instance.keys.ContainsKey(key)) {
            instance.keys.Add(key, value);
        }

        instance.keys[key] = value;

        if (value == IngameTutorialState.FINISHED) {
            PlayerPrefs.SetInt(key.ToString(), 1);
            PlayerPrefs.Save();
        }
    }

    public void OnOpenInventory () {
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.STONE) {
            inventoryArrow.gameObject.SetActive(true);
            inventoryArrow.transform.GetChild(0).GetComponent<Animator>().Update(0f);
            // Places the inventory arrow on the centre of the first slot's icon by converting the
            // rect's local centre to world space.
            inventoryArrow.transform.position = instance.inventory.elements[0].icon.GetComponent<RectTransform>().TransformPoint(instance.inventory.elements[0].icon.GetComponent<RectTransform>().rect.center);
            currentTutorial.arrow.gameObject.SetActive(false);
        }
    }

    public void OnCloseInventory () {
        // Closing the inventory brings back the world arrow, unless STONE has reached FINISHED or
        // THIRD_STAGE.
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.STONE && GetKey(IngameTutorialTypes.STONE) != IngameTutorialState.FINISHED && GetKey(IngameTutorialTypes.STONE) != IngameTutorialState.THIRD_STAGE) {
            inventoryArrow.gameObject.SetActive(false);
            currentTutorial.arrow.gameObject.SetActive(true);
        }
    }

    public void OnSellBag () {
        if (GetKeyNonStatic(IngameTutorialTypes.BAG) == IngameTutorialState.STARTED) {
            FinishTutorial(IngameTutorialTypes.BAG);
        }
    }

    /// <summary>
    /// STARTED moves to SECOND_STAGE with the second arrow; OffKennel reverses this only from
    /// SECOND_STAGE, so entering and leaving the kennel toggles between the two stages.
    /// </summary>
    public void OnKennel () {
        if (currentTutorial != null && currentTutorial.isKennelTutorial && GetKey(currentTutorial.type) == IngameTutorialState.STARTED) {
            currentTutorial.arrow.SetActive(false);
            currentTutorial.secondArrow.SetActive(true);
            tutorialArrowForScreen.gameObject.SetActive(false);
            SetKey(currentTutorial.type, IngameTutorialState.SECOND_STAGE);
        }
    }

    public void OffKennel () {
        if (currentTutorial != null && currentTutorial.isKennelTutorial && GetKey(currentTutorial.type) == IngameTutorialState.SECOND_STAGE) {
            currentTutorial.arrow.SetActive(true);
            currentTutorial.secondArrow.SetActive(false);
            tutorialArrowForScreen.gameObject.SetActive(true);
            SetKey(currentTutorial.type, IngameTutorialState.STARTED);
        }
    }

    public void OnSleepByButton () {
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.SLEEP) {
            FinishTutorial(IngameTutorialTypes.SLEEP);
        }
    }

    public void OnLearnByButton () {
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.FEAR) {
            FinishTutorial(IngameTutorialTypes.FEAR);
        }
    }

    /// <summary>
    /// While STONE is unfinished, using TNT completes it. If STONE is not the active tutorial, it
    /// is marked FINISHED directly; otherwise FinishTutorial also hides its UI. The active entry is
    /// then dropped while TNT_MOVE is pending, so the TNT_MOVE start below is not blocked.
    /// </summary>
    public void OnTntUse (TNTBehaviour tnt) {
        if (GetKey(IngameTutorialTypes.STONE) != IngameTutorialState.FINISHED) {
            
            if (currentTutorial == null || currentTutorial.type != IngameTutorialTypes.STONE) {
                SetKey(IngameTutorialTypes.STONE, IngameTutorialState.FINISHED);
            }

            FinishTutorial(IngameTutorialTypes.STONE);

            if (GetKey(IngameTutorialTypes.TNT_MOVE) != IngameTutorialState.FINISHED) {
                currentTutorial = null;
            }
        }

        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.TNT_MOVE) {
            return;
        }

        StartTutorial(IngameTutorialTypes.TNT_MOVE);
        // Only the TNT that started TNT_MOVE is tagged, so OnTntExplode ignores every other
        // explosion.
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.TNT_MOVE) {
            tnt.isTutotoralTnt = true;
        }
    }

    public void OnTntExplode (TNTBehaviour tnt) {
        if (currentTutorial != null && currentTutorial.type == IngameTutorialTypes.TNT_MOVE && tnt.isTutotoralTnt) {
            // The tagged TNT exploding finishes TNT_MOVE when it is in an in-progress state, and
            // resets it otherwise.
            if (GetKey(currentTutorial.type) != IngameTutorialState.NOT_STARTED && GetKey(currentTutorial.type) != IngameTutorialState.FINISHED) {
                FinishTutorial(IngameTutorialTypes.TNT_MOVE);
            } else {
                ResetTutorial(IngameTutorialTypes.TNT_MOVE);
            }
        }
    }

    /// <summary>
    /// Sleeping resets any unfinished active tutorial, as death does.
    /// </summary>
    public void OnSleep () {
        if (currentTutorial != null && GetKey(currentTutorial.type) != IngameTutorialState.FINISHED) {
            ResetTutorial(currentTutorial.type);
        }
    }

    public static void OnRun () {
        if (instance != null && instance.currentTutorial != null && instance.currentTutorial.type == IngameTutorialTypes.MOVE) {
            FinishTutorial(IngameTutorialTypes.MOVE);
        }
    }

    public void OnRoll () {
    }

    public void FinishPortalTutorial () {
    }

    /// <summary>
    /// Shows a fixed localized message without touching tutorial state. It is skipped while the
    /// text is already visible, so an active tutorial's text is not replaced.
    /// </summary>
    public void OnDogInTntZone() {
        if (text.gameObject.activeInHierarchy) {
            return;
        }

        text.gameObject.SetActive(true);
        text.text.text = LanguageManager.Instance.GetTextValue("Tutorial.Message.16");
        text.StartScale();
    }

    public void OnAwardCollcetionGet () {
    }
}

/// <summary>
/// One tutorial's configuration. secondArrow is used by kennel tutorials once the kennel is shown.
/// </summary>
[Serializable]
public class IngameTutorailEntry {
    public IngameTutorialTypes type;
    public GameObject arrow;
    public GameObject secondArrow;
    public string text;
    public bool isKennelTutorial = false;
}
