/*
 * Builds the game's popup and overlay UI in code and then links it to objects made elsewhere.
 * BuildWindows runs one builder per window; each builder creates a GameObject tree, adds the
 * behaviour component, fills its fields with the children it just made, and usually switches the
 * root off so the window starts hidden. The order of the builders matters because later ones read
 * static fields that earlier ones set. WireWindows runs afterwards and fills in what needs the
 * item prefabs, the HUD and the cameras. Until then the shop rows stay inactive and the popup has
 * no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Game.Purchase.Android;
using ru.telvevex.edudog;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Windows: the popups under the popup canvas (shop, alert, daily bonus, frame tutorial, quests),
/// the bag panel, the stickers, the tutorial hint, the pause and heal screens and the comics.
/// </summary>
public static partial class Scene {
    // Read by the other areas in their Wire methods.
    private static FrameTutorialWindow frameTutorialWindow;
    /// <summary>
    /// Each static window field has one writer, the builder named after it, so it stays null until
    /// BuildWindows has run.
    /// </summary>
    private static ItemPanelController itemPanel;
    private static UniversalAlertWindow alertWindow;
    private static DonatPopup donatPopup;
    private static KeysSticker keysSticker;
    private static DailyBonusWindow dailyBonusWindow;
    private static HealScreenController healScreen;
    private static TutorialText tutorialText;
    private static PausePanel pausePanel;
    private static ComicsController comicsController;
    private static StickerChanger questStatus;

    private static Dubler donatGold;
    /// <summary>
    /// Initialised once for the class's lifetime and cleared by WinShop, so a second BuildWindows
    /// does not keep rows from the first.
    /// </summary>
    private static List<DonatWindowElement> shopRows = new List<DonatWindowElement>();

    /// <summary>
    /// Order matters: WinStickers sets questStatus, which both WinQuest calls read for their
    /// openers. WinDonat sets donatPopup, which WinAlert hands to the alert window.
    /// </summary>
    private static void BuildWindows() {
        GameObject popups = popupCanvas.gameObject;
        WinItemPanel(popups);
        WinStickers();
        WinHint();
        WinDonat(popups);
        WinShop(popups);
        WinAlert(popups);
        WinDailyBonus(popups);
        WinFrameTutorial(popups);
        WinQuest<CompleteDailyQuestController>(popups, "CompleteDailyQuest", questStatus.completeButton);
        WinQuest<ShowDailyQuestController>(popups, "ShowDailyQuest", questStatus.uncompleted);
        WinComics();
    }

    /// <summary>A UI object (with a RectTransform) holding the given components.</summary>
    private static GameObject Ui(GameObject parent, string name, params Type[] components) {
        // RectTransform goes first in the component list, so the object is a UI object before
        // Image, Button or layout components are added. With no extra types the result holds only
        // a RectTransform.
        return Child(parent, name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
    }

    private static RectTransform Rt(GameObject go) {
        return go.GetComponent<RectTransform>();
    }

    private static Image WinImage(GameObject parent, string name, bool fitter = false) {
        Image image = Make<Image>(parent, name);
        // The sprite is looked up by the object's name, so each image starts with the sprite that
        // name gives.
        image.sprite = Blank(name);
        if (fitter) {
            // Only the rows, the daily bonus item, the action wear image and the quest targets
            // pass fitter = true, and they read the AspectRatioFitter back right after this call.
            image.gameObject.AddComponent<AspectRatioFitter>();
        }
        return image;
    }

    private static Animation WinAnim(GameObject go, params AnimationClip[] clips) {
        // Takes the Animation already on the object and adds one only when GetComponent gives
        // null. Each clip is registered under its own name so it can be played by that name.
        Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips) {
            animation.AddClip(clip, clip.name);
        }
        return animation;
    }

    /// <summary>
    /// Every (name, length) pair is added to the skeleton in the order given, so the first pair is
    /// the first animation added.
    /// </summary>
    private static SkeletonAnimation WinSpine(GameObject parent, string name, params (string name, float length)[] animations) {
        SkeletonAnimation spine = Make<SkeletonAnimation>(parent, name);
        foreach (var a in animations) {
            spine.AddAnimation(a.name, a.length);
        }
        return spine;
    }

    /// <summary>
    /// Returns the same object so a child can be built, switched off and assigned in one
    /// expression.
    /// </summary>
    private static GameObject Off(GameObject go) {
        go.SetActive(false);
        return go;
    }

    /// <summary>The bag panel: six slots, each with its icon, count and lock.</summary>
    private static void WinItemPanel(GameObject parent) {
        itemPanel = Ui(parent, "ItemPanel").AddComponent<ItemPanelController>();
        itemPanel.panel = Ui(itemPanel.gameObject, "Panel", typeof(Image));
        itemPanel.elements = new InventoryElement[InventoryItemsController.MAX_ITEMS_IN_INVENTORY];
        for (int i = 0; i < itemPanel.elements.Length; i++) {
            // Each slot carries its Image, the InventoryElement behaviour and the pointer-up
            // handler on one object. The slots are named Slot0 up to the array length minus one.
            InventoryElement slot = Ui(itemPanel.panel, "Slot" + i, typeof(Image), typeof(InventoryElement), typeof(PressurePointerUpHandler)).GetComponent<InventoryElement>();
            // slotNumber is zero-based and equals the slot's index in itemPanel.elements.
            slot.slotNumber = i;
            slot.icon = Make<Image>(slot.gameObject, "Icon");
            slot.countText = Label(slot.gameObject, "Count");
            // The lock overlay starts hidden on every slot.
            slot.lockObject = Off(Ui(slot.gameObject, "Lock", typeof(Image)));
            itemPanel.elements[i] = slot;
        }
        // The slots are children of the panel, so switching the panel off hides the whole bag
        // while itemPanel's own object stays active.
        Off(itemPanel.panel);
    }

    /// <summary>
    /// The top stickers: the quest sticker (Spine, its first-sticker tutorial and its status), the
    /// keys sticker and the menu that closes when the dog runs.
    /// </summary>
    private static void WinStickers() {
        GameObject stickers = Ui(canvas, "Stickers");
        GameObject quest = Ui(stickers, "QuestSticker", typeof(Image));
        // The position is relative to the sticker's anchors inside the Stickers container.
        Rt(quest).anchoredPosition = new Vector2(-80f, 300f);
        SpineTopSticker top = quest.AddComponent<SpineTopSticker>();
        top.SkeletonAnimation = WinSpine(quest, "Spine", ("In", 0.5f), ("Out", 0.5f));
        // Only the "Place" slot is added, and the same name is the one listed in disableToDIsable.
        top.SkeletonAnimation.AddSlot("Place", "png/Place");
        top.animator = Animator(quest, 0.5f, "Idle");
        top.disableToDIsable = new List<string> { "Place" };
        top.content = Off(Ui(quest, "Content"));
        // The chained assignment makes questStatus and changer the same instance. WinQuest later
        // reads its completeButton and uncompleted objects as the buttons that open the quest
        // windows.
        StickerChanger changer = questStatus = Ui(top.content, "Status", typeof(StickerChanger)).GetComponent<StickerChanger>();
        changer.animator = Animator(changer.gameObject, 0.5f, "ChangeStatus");
        // The complete button and the completed image start hidden; only the uncompleted button is
        // visible at first.
        changer.completeButton = Off(Ui(changer.gameObject, "CompleteButton", typeof(Button)));
        Animator(changer.completeButton, 0.5f, "Idle");
        changer.completedImage = Off(Ui(changer.gameObject, "Completed", typeof(Image)));
        changer.uncompleted = Ui(changer.gameObject, "Uncompleted", typeof(Image), typeof(Button));
        Label(changer.uncompleted, "Text").text = "UI.Quest.Uncompleted";

        StickerTutorial tutorial = quest.AddComponent<StickerTutorial>();
        tutorial.arrow = Off(Ui(quest, "Arrow"));
        Animator(Make<Image>(tutorial.arrow, "Image").gameObject, 1f, "ArrowIdle");
        // The UI arrow is created under the interface's arrows parent, not under the sticker. It
        // is tied to the in-sticker arrow through Parent.
        tutorial.uiArrow = Make<BeaconFlagBehaviour>(interfaceController.uiArrowsParent.gameObject, "StickerArrow");
        tutorial.uiArrow.Parent = tutorial.arrow;
        Make<Image>(tutorial.uiArrow.gameObject, "Image");
        Off(tutorial.uiArrow.gameObject);
        // One fully opaque colour with red 1, green 0.8 and blue 0.2.
        tutorial.arrowColors = new Color(1f, 0.8f, 0.2f, 1f);

        GameObject keys = Ui(stickers, "KeysSticker", typeof(Image));
        keysSticker = keys.AddComponent<KeysSticker>();
        keysSticker.keysPanel = Off(Ui(keys, "Panel", typeof(Image)));
        keysSticker.elementsParent = Ui(keysSticker.keysPanel, "Keys", typeof(HorizontalLayoutGroup)).transform;
        // The key element is built as a free-standing object outside the sticker tree. It is not
        // placed in the panel but handed to KeysSticker as elementPrefab.
        GameObject key = EngineHost.Asset(new GameObject("KeyElement", typeof(RectTransform)));
        KeyStickerElement element = key.AddComponent<KeyStickerElement>();
        element.icon = Make<Image>(key, "Icon");
        element.animator = key.AddComponent<Animator>();
        element.animator.AddClip(Clip("Remove", 0.5f, (0.5f, "Action")));
        // The AnimatorTrigger on the template points back at the template's own KeyStickerElement.
        key.AddComponent<AnimatorTrigger>().element = element;
        keysSticker.elementPrefab = element;
        // The keys StickerRunCloser is given the KeysSticker, while the menu's StickerRunCloser
        // below is given its ToggleAnimation instead.
        keys.AddComponent<StickerRunCloser>().sticker = keysSticker;
        // The keys sticker is hidden only after all its components are in place; the quest and
        // menu stickers stay active.
        Off(keys);

        GameObject menu = Ui(stickers, "MenuSticker", typeof(Image), typeof(ToggleAnimation));
        ToggleAnimation toggle = menu.GetComponent<ToggleAnimation>();
        // Both clips last 0.3 seconds and are stored under the names Open and Close.
        toggle.anim = WinAnim(menu, Clip("Open", 0.3f), Clip("Close", 0.3f));
        menu.AddComponent<StickerRunCloser>().animation = toggle;
    }

    /// <summary>The in-game tutorial hint, the pause menu and the revival overlay.</summary>
    private static void WinHint() {
        GameObject hint = Ui(canvas, "TutorialText", typeof(Text), typeof(TutorialText));
        tutorialText = hint.GetComponent<TutorialText>();
        // The Text and the TutorialText share one object, so the hint writes to its own label.
        tutorialText.text = hint.GetComponent<Text>();
        Off(hint);

        pausePanel = Ui(canvas, "PausePanel").AddComponent<PausePanel>();
        // The PausePanel object stays active; only its pauseGO child starts hidden, and the title
        // is built inside that child.
        pausePanel.pauseGO = Off(Ui(pausePanel.gameObject, "Pause", typeof(Image)));
        Label(pausePanel.pauseGO, "Title").text = "UI.Pause.Title";

        GameObject heal = Ui(canvas, "HealScreen", typeof(Image), typeof(CanvasGroup));
        healScreen = heal.AddComponent<HealScreenController>();
        // The CanvasGroup is on the same object as the controller, and the whole heal screen
        // starts inactive.
        healScreen.canvasGroup = heal.GetComponent<CanvasGroup>();
        Off(heal);
    }

    /// <summary>
    /// The shop popup: crystal packs, unlimited energy and the special offer, each a content panel;
    /// rows stay hidden until the store sends their price.
    /// </summary>
    private static void WinDonat(GameObject parent) {
        GameObject go = Ui(parent, "DonatPopup", typeof(Image));
        donatPopup = go.AddComponent<DonatPopup>();
        donatPopup.animation = WinSpine(go, "Spine", ("In_big", 0.7f), ("Out_big", 0.7f), ("Idle_big", 1f));
        // The skeleton starts on In_big, the 0.7-second entry animation, when the popup is shown.
        donatPopup.animation.AnimationName = "In_big";
        donatPopup.closeButton = Animator(Ui(go, "Close", typeof(Button)), 0.3f, "In", "Out");
        // The close button's click calls Hide on the popup, so closing goes through DonatPopup
        // rather than deactivating the object directly.
        donatPopup.closeButton.GetComponent<Button>().onClick.AddListener(donatPopup.Hide);
        donatPopup.title = Label(go, "Title");
        donatPopup.crystalSprite = Blank("Crystal");
        donatGold = Ui(go, "GoldIcon", typeof(Image), typeof(Dubler)).GetComponent<Dubler>();
        // The Dubler gets the icon's own RectTransform. Its target transform and cameras are set
        // in WireWindows, once the gold text and cameras exist.
        donatGold.transform = Rt(donatGold.gameObject);

        donatPopup.donatContent = Ui(go, "DonatContent", typeof(VerticalLayoutGroup));
        donatPopup.energyContent = Ui(go, "EnergyContent", typeof(VerticalLayoutGroup));
        var rows = new List<DonatWindowElement>();
        // i runs from 1 to 3, giving rows CrystalPack1, CrystalPack2 and CrystalPack3 in the
        // crystal content. Each row's button calls the row's own Buy.
        for (int i = 1; i <= 3; i++) {
            DonatWindowElement pack = WinDonatRow(donatPopup.donatContent, "CrystalPack" + i);
            pack.elementButtonOpened.onClick.AddListener(pack.Buy);
            rows.Add(pack);
        }
        // Worked case: for WEEK the row is named UnlimEnergyWEEK and its storeID becomes
        // unlim_energy_week, because ToLowerInvariant lowers the enum name. Its item object is
        // UnlimEnergyWEEKItem, with Name Items.UnlimEnergyWEEK.
        foreach (UnlimEnergyType type in new[] { UnlimEnergyType.WEEK, UnlimEnergyType.MONTH }) {
            DonatWindowElement row = WinDonatRow(donatPopup.energyContent, "UnlimEnergy" + type);
            row.customUnlimEnergy = row.gameObject.AddComponent<UnlimEnergyBehaviour>();
            row.customUnlimEnergy.type = type;
            row.customUnlimEnergy.storeID = "unlim_energy_" + type.ToString().ToLowerInvariant();
            // Energy rows buy through their UnlimEnergyBehaviour, not through the row's Buy like
            // the crystal packs.
            row.elementButtonOpened.onClick.AddListener(row.customUnlimEnergy.Buy);
            // The row's own item: the store product that the row sells and shows the price of.
            SimpleItem item = EngineHost.Asset(new GameObject(row.name + "Item")).AddComponent<SimpleItem>();
            item.Name = "Items." + row.name;
            item.icon = Blank(row.name);
            // The item and the behaviour share one storeID, so the price the row shows and the
            // product it buys match.
            item.storeID = row.customUnlimEnergy.storeID;
            row.item = item;
            row.lbl_name.text = "UI.Donat.UnlimEnergy." + type;
            row.lbl_descr.text = "UI.Donat.UnlimEnergy." + type + ".Description";
            rows.Add(row);
        }
        // elements holds five rows in build order: indices 0 to 2 are the crystal packs and 3 to 4
        // are WEEK then MONTH.
        donatPopup.elements = rows.ToArray();

        // The ad slot is added to the crystal content after the three packs, so the vertical
        // layout places it below them.
        GameObject ad = Ui(donatPopup.donatContent, "AdSlot");
        donatPopup.donatAvailable = new[] { Ui(ad, "Available", typeof(Button)) };
        GameObject waiting = Ui(ad, "NotAvailable");
        DonatPopapTimer timer = waiting.AddComponent<DonatPopapTimer>();
        timer.timer = Label(waiting, "Timer");
        donatPopup.donatNotAvailable = new[] { waiting };
        donatPopup.donatNotEnabled = new[] { Ui(ad, "NotEnabled", typeof(Image)) };
        // Available and NotAvailable start hidden, while NotEnabled is left active as the starting
        // state of the ad slot.
        foreach (GameObject slot in donatPopup.donatAvailable.Concat(donatPopup.donatNotAvailable)) {
            Off(slot);
        }

        // The special-offer panel starts hidden; its labels, wear image, energy panel and buy
        // button are all built inside it.
        donatPopup.actionContent = Off(Ui(go, "ActionContent"));
        donatPopup.actionCrystalsCount = Label(donatPopup.actionContent, "CrystalsCount");
        donatPopup.actionPrice = Label(donatPopup.actionContent, "Price");
        donatPopup.actionWearPanel = Ui(donatPopup.actionContent, "WearPanel");
        donatPopup.actionWear = WinImage(donatPopup.actionWearPanel, "Wear", true);
        donatPopup.actionEnergyPanel = Ui(donatPopup.actionContent, "EnergyPanel", typeof(Image));
        Ui(donatPopup.actionContent, "Buy", typeof(Button)).GetComponent<Button>().onClick.AddListener(donatPopup.BuyAction);
        // Only the crystal content stays active, so the popup opens on the crystal packs. The
        // energy rows are reached through ShowAsEnergy, wired in WireWindows.
        donatPopup.energyContent.SetActive(false);
        donatPopup.screenBlocker = Off(Ui(go, "ScreenBlocker", typeof(Image)));
        // Off returns the award screen object, so RollAwardScreen is added to that hidden object
        // in the same expression.
        donatPopup.awardScreen = Off(Ui(go, "AwardScreen", typeof(Image))).AddComponent<RollAwardScreen>();
        Off(go);
    }

    /// <summary>The item shop: a row an item sold for gold or crystals, its button calls Buy.</summary>
    private static void WinShop(GameObject parent) {
        // Clearing first keeps the static list equal to the rows of this build only.
        shopRows.Clear();
        GameObject shop = Ui(parent, "ShopPanel", typeof(VerticalLayoutGroup));
        foreach (string name in new[] { "TNT", "Pickaxe", "MasterKey" }) {
            // The row names TNT, Pickaxe and MasterKey are also the keys WireWindows uses to look
            // up each row's item.
            DonatWindowElement row = WinDonatRow(shop, name);
            row.elementButtonOpened.onClick.AddListener(row.Buy);
            shopRows.Add(row);
        }
    }

    private static DonatWindowElement WinDonatRow(GameObject parent, string name) {
        GameObject go = Ui(parent, name, typeof(Image), typeof(LayoutElement), typeof(DonatWindowElement));
        DonatWindowElement row = go.GetComponent<DonatWindowElement>();
        row.icon = WinImage(go, "Icon", true);
        // WinImage was called with fitter = true, so the AspectRatioFitter read here is on the
        // icon.
        row.icon_fitter = row.icon.GetComponent<AspectRatioFitter>();
        row.currency = WinImage(go, "Currency", true);
        row.currency_fitter = row.currency.GetComponent<AspectRatioFitter>();
        row.animator = Animator(go, 0.3f, "BuyOpen", "BuyClose");
        row.lbl_name = Label(go, "Name");
        row.lbl_price = Label(go, "Price");
        row.lbl_descr = Label(go, "Description");
        row.elementButtonOpened = Make<Button>(go, "Buy");
        // A row is 120 units high when closed and 220 when opened. The description label in
        // hideObjects is the part tied to the open state.
        row.heightInCloseState = 120f;
        row.heightInOpenedState = 220f;
        row.layoutElement = go.GetComponent<LayoutElement>();
        row.crystallSprite = Blank("Crystal");
        row.readSprite = Blank("Real");
        row.soundYPos = 0.5f;
        row.hideObjects = new List<GameObject> { row.lbl_descr.gameObject };
        // Every row is created inactive. Shop rows are switched on in WireWindows once they have
        // an item, and the popup rows are not switched on anywhere in this code.
        go.SetActive(false);
        return row;
    }

    /// <summary>The alert; InterfaceController switches its object on, its window starts closed.</summary>
    private static void WinAlert(GameObject parent) {
        GameObject go = Ui(parent, "UniversalAlertWindow");
        alertWindow = go.AddComponent<UniversalAlertWindow>();
        alertWindow.window = Ui(go, "Window", typeof(Image));
        alertWindow.message = Label(alertWindow.window, "Message");
        alertWindow.icon = WinImage(alertWindow.window, "Icon");
        // The Ok button calls OnOk on the alert; it is the only button built into the window.
        Ui(alertWindow.window, "Ok", typeof(Button)).GetComponent<Button>().onClick.AddListener(alertWindow.OnOk);
        // Needs WinDonat to have run first, otherwise the alert is given a null shop popup.
        alertWindow.donatWindow = donatPopup;
        Off(go);
    }

    private static void WinDailyBonus(GameObject parent) {
        GameObject go = Ui(parent, "DailyBonusWindow");
        dailyBonusWindow = go.AddComponent<DailyBonusWindow>();
        dailyBonusWindow.bgImage = WinImage(go, "Background");
        dailyBonusWindow.animation = WinSpine(go, "Spine", ("In", 1f), ("Out", 0.5f), ("Idle", 1f));
        dailyBonusWindow.animation.AddSlot("item1", "item1");
        dailyBonusWindow.animation.AddSlot("item2", "item2");
        // Of the two slots added to the skeleton, only item2 is listed for disabling.
        dailyBonusWindow.disableSlots = new[] { "item2" };
        GameObject anchor = Ui(go, "Anchor");
        GameObject panel = Ui(go, "Panel", typeof(PanelAnchorer));
        dailyBonusWindow.anchorer = panel.GetComponent<PanelAnchorer>();
        dailyBonusWindow.anchorer.panel = Rt(panel);
        // Panel and Anchor are siblings under the window, and the anchorer gets the RectTransform
        // of each.
        dailyBonusWindow.anchorer.anchor = Rt(anchor);
        dailyBonusWindow.item1 = WinImage(panel, "Item1", true);
        dailyBonusWindow.item1Animator = Animator(dailyBonusWindow.item1.gameObject, 1f, "Idle");
        dailyBonusWindow.item1Count = Label(panel, "Item1Count");
        // The second item's image is not kept; only its Animator is stored on the window.
        dailyBonusWindow.item2Animator = Animator(WinImage(panel, "Item2").gameObject, 1f, "Idle");
        GameObject ok = Ui(go, "OkButton", typeof(Button));
        ok.GetComponent<Button>().onClick.AddListener(dailyBonusWindow.GetBonus);
        dailyBonusWindow.okButtonAnimation = WinAnim(ok, Clip("In", 0.5f), Clip("Out", 0.5f));
        Off(go);
    }

    /// <summary>
    /// The frame tutorial: a paged scroll view, one page a type (from the page prefab), the counter
    /// dots (the first one in the scene, the others cloned from it) and the next button.
    /// </summary>
    private static void WinFrameTutorial(GameObject parent) {
        GameObject go = Ui(parent, "FrameTutorialWindow", typeof(Image), typeof(CanvasGroup));
        frameTutorialWindow = go.AddComponent<FrameTutorialWindow>();
        FrameTutorialWindow w = frameTutorialWindow;
        w.CanvasGroup = go.GetComponent<CanvasGroup>();
        w.animation = WinAnim(go, Clip("In", 0.5f), Clip("Out", 0.5f));
        GameObject scroll = Ui(go, "Scroll", typeof(HorizontalScrollSnap));
        w.scrollRect = scroll.GetComponent<ScrollRect>();
        // Vertical scrolling is switched off, so the pages move only sideways.
        w.scrollRect.vertical = false;
        GameObject elements = Ui(scroll, "Elements", typeof(HorizontalLayoutGroup));
        // The Elements object is both the scroll content and the parent of the pages, so every
        // page under it joins the horizontal layout.
        w.scrollRect.content = Rt(elements);
        w.elementsParent = elements.transform;
        w.layout = elements.GetComponent<HorizontalLayoutGroup>();
        // DisabledElements sits outside the scroll view, so objects parked there are not part of
        // the paged layout.
        w.disabledElementsParent = Ui(go, "DisabledElements").transform;
        GameObject counters = Ui(go, "Counters", typeof(HorizontalLayoutGroup));
        w.counterPrefab = Ui(counters, "Counter");
        // Builds the counter's nesting: Counter, then Off, then On inside Off.
        Ui(Ui(w.counterPrefab, "Off", typeof(Image)), "On", typeof(Image));
        w.nextButton = Ui(go, "Next", typeof(Button));
        Label(w.nextButton, "Text").text = "UI.FrameTutorial.Next";
        w.nextButton.GetComponent<Button>().onClick.AddListener(w.OnNextFrameButtonClick);

        // The page is a free-standing template object handed to the window as prefab, not a child
        // of the scroll content.
        GameObject page = EngineHost.Asset(new GameObject("FramePage", typeof(RectTransform)));
        FrameTutorialWindowElement element = page.AddComponent<FrameTutorialWindowElement>();
        element.image = Make<Image>(page, "Image");
        element.name = Label(page, "Name");
        element.text = Label(page, "Text");
        w.prefab = page;
        Off(go);
    }

    /// <summary>
    /// A daily quest window: its animator (Hide) and three target rows. Its Show body is empty, so the
    /// quest sticker's button that opens it activates it.
    /// </summary>
    private static void WinQuest<T>(GameObject parent, string name, GameObject opener) where T : MonoBehaviour {
        GameObject go = Ui(parent, name, typeof(Image));
        // The Show and Hide clips each last 0.6 seconds and sit on the window's root object.
        Animator(go, 0.6f, "Show", "Hide");
        T window = go.AddComponent<T>();
        GameObject panel = Ui(go, "TargetPanel");
        // Every quest window gets exactly three target rows, named Target0 to Target2.
        QuestTargetController[] rows = new QuestTargetController[3];
        for (int i = 0; i < rows.Length; i++) {
            QuestTargetController row = Ui(panel, "Target" + i).AddComponent<QuestTargetController>();
            row.Image = WinImage(row.gameObject, "Image", true);
            row.CountBg = Ui(row.gameObject, "CountBg", typeof(Image));
            row.Text = Label(row.CountBg, "Text");
            // Each target's completed mark starts hidden.
            row.Completed = Off(Ui(row.gameObject, "Completed", typeof(Image)));
            rows[i] = row;
        }
        Button ok = Ui(go, "Ok", typeof(Button)).GetComponent<Button>();
        // Both window types take the same panel and rows, but only ShowDailyQuestController also
        // gets the TimeLeft label. A T matching neither case gets rows that are built but never
        // assigned.
        if (window is CompleteDailyQuestController complete) {
            complete.TargetPanel = panel;
            complete.TargetsControllers = rows;
            ok.onClick.AddListener(complete.OKButton);
        } else if (window is ShowDailyQuestController show) {
            show.TargetPanel = panel;
            show.TargetsControllers = rows;
            show.TimeLeftText = Label(go, "TimeLeft");
            ok.onClick.AddListener(show.OKButton);
        }
        // The lambda captures this window's root, so each opener activates only its own window.
        opener.GetComponent<Button>().onClick.AddListener(() => go.SetActive(true));
        Off(go);
    }

    /// <summary>
    /// The comics layer and its prefabs: 0 the start comics, 1 after the collections, 2 and 3 the
    /// portal parts, 4 the full portal.
    /// </summary>
    private static void WinComics() {
        comicsController = Ui(canvas, "Comics").AddComponent<ComicsController>();
        comicsController.comicsParent = comicsController.transform;
        // Index 0 is the start comics with six images; the loop then adds Comics2 to Comics5 at
        // indices 1 to 4, two images each.
        var prefabs = new List<AbstractComics> { WinComicsPrefab<StartGameComics>("StartGameComics", 6) };
        for (int i = 2; i <= 5; i++) {
            UniversalComics comics = WinComicsPrefab<UniversalComics>("Comics" + i, 2);
            // Worked case: for i = 3 the keys are Comics.3.1 and Comics.3.2, one for each of the
            // two images.
            comics.textKeys = new[] { "Comics." + i + ".1", "Comics." + i + ".2" };
            prefabs.Add(comics);
        }
        comicsController.comicsPrefabs = prefabs.ToArray();
    }

    private static T WinComicsPrefab<T>(string name, int images) where T : AbstractComics {
        GameObject go = EngineHost.Asset(new GameObject(name, typeof(RectTransform), typeof(Image), typeof(AudioSource)));
        T comics = go.AddComponent<T>();
        comics.audioSource = go.GetComponent<AudioSource>();
        comics.images = new Image[images];
        comics.sounds = new AudioClip[images];
        for (int i = 0; i < images; i++) {
            GameObject image = Ui(go, "Image" + (i + 1), typeof(Image), typeof(ImageAutoScaler));
            // Every comics image is sized 1280 by 720 before the ImageAutoScaler on it runs.
            Rt(image).sizeDelta = new Vector2(1280f, 720f);
            comics.images[i] = image.GetComponent<Image>();
            comics.images[i].sprite = Blank(name + "_" + (i + 1));
            // Alpha starts at 0, so each image is transparent until the comics makes it visible.
            comics.images[i].color = new Color(1f, 1f, 1f, 0f);
            // Sounds and images share the index, so sound i belongs to image i, and both use the
            // same name_number suffix.
            comics.sounds[i] = new AudioClip(name + "_" + (i + 1), 2f);
        }
        Text sub = Label(go, "SubText");
        // The subtitle label starts hidden. It is assigned through the concrete type because each
        // subclass gets its own subText.
        sub.gameObject.SetActive(false);
        if (comics is StartGameComics start) {
            start.subText = sub;
        } else if (comics is UniversalComics universal) {
            universal.subText = sub;
        }
        comics.skipButton = WinAnim(Ui(go, "Skip", typeof(Button)), Clip("In", 0.5f), Clip("Out", 0.5f));
        // The skip button's click goes to the comics' own Skip.
        comics.skipButton.GetComponent<Button>().onClick.AddListener(comics.Skip);
        return comics;
    }

    /// <summary>
    /// Runs after BuildWindows and after the item prefabs, HUD and cameras exist, since it reads
    /// all of them.
    /// </summary>
    private static void WireWindows() {
        // The popup's items are the three crystal pack prefabs, in the same order as the first
        // three rows in elements.
        donatPopup.items = new AbstractItem[] { itemPrefabs["CrystalPack1"], itemPrefabs["CrystalPack2"], itemPrefabs["CrystalPack3"] };
        donatGold.targetTransform = Rt(coreGoldText.gameObject);
        donatGold.targetCam = popupCanvas;
        // The gold icon gets both the popup canvas and the main camera.
        donatGold.cam = mainCamera;
        // The HUD's energy stat opens the shop's unlimited energy rows.
        coreBars["Energy"].gameObject.AddComponent<Button>().onClick.AddListener(donatPopup.ShowAsEnergy);
        foreach (DonatWindowElement row in shopRows) {
            row.item = itemPrefabs[row.name];
            row.lbl_name.text = row.item.Name;
            // A shop row is switched on only after its item and displayed name are set from the
            // prefab found by the row's name.
            row.gameObject.SetActive(true);
        }
    }
}
