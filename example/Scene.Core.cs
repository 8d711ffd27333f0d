/*
 * Builds the core of the scene in one fixed pass and keeps what it makes in static fields.
 * BuildCore sets the canvas size, then makes the world parts, the HUD, the item prefabs and the
 * controllers, in that order, because each step reads fields that an earlier one fills. The
 * controllers take their bars, upgrade panels, labels and sleep timer from the HUD, and their
 * items from itemPrefabs and the world item fields. WireCore runs later and hands the core
 * controllers objects from fields that BuildCore does not assign, such as kennelTrigger, dog and
 * the stone prefabs. It then builds the billing product list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Purchase.Android;
using Helpers;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// Core: the loading screen, the HUD, the "Controllers" object with the game's controllers, and the
/// item prefabs (registered under InventoryItemsController.resourcePath) with their world items.
/// </summary>
public static partial class Scene {
    /// <summary>
    /// Used both as the registry prefix in CoreItem and as the value CoreInventory gives
    /// resourcePath, so the two always agree: TNT is registered as Items/TNT.
    /// </summary>
    private const string ItemsPath = "Items";

    // Read by the other areas in their Wire methods.
    private static Canvas popupCanvas;
    private static InterfaceController interfaceController;
    private static SleepController sleepController;
    private static GameObject enemiesRoot;
    /// <summary>
    /// Keyed by bare item name such as TNT or GoldPack1 and filled only by CoreItem; a name
    /// CoreItem never made throws KeyNotFoundException on lookup.
    /// </summary>
    private static Dictionary<string, AbstractItem> itemPrefabs;
    private static Text coreGoldText;

    // Core's own, joined to the other areas in WireCore.
    private static MoneyController moneyController;
    private static CrystalController crystalController;
    private static DeathContoller deathController;
    private static InventoryItemsController inventoryController;
    private static ItemsController itemsController;
    private static SleepTimer sleepTimer;
    /// <summary>
    /// Parent of the world items placed for a new game; CoreWorldItems depends on the order of its
    /// children.
    /// </summary>
    private static Transform itemsInField;
    /// <summary>
    /// Every prefab CoreWorldItem makes, in creation order; index 0 is UseableItem, the first one
    /// made in CoreItems.
    /// </summary>
    private static List<ItemBehaviour> worldItemPrefabs;
    private static List<KeyBehaviour> keyPrefabs;
    private static ItemBehaviour goldWorldItem;
    private static ItemBehaviour crystalWorldItem;
    private static IngameTutorial ingameTutorial;
    private static EnergyController energyController;
    private static FoodController foodController;
    private static LightController lightController;
    private static FrameTutorialController frameTutorialController;
    private static StonesController stonesController;
    private static ChestController chestController;
    private static AdminWallController adminWallController;
    private static EnemiesController enemiesController;
    private static DepthMeter depthMeter;
    /// <summary>
    /// Keyed Health, Energy, Food, Scare and Bag.
    /// </summary>
    private static Dictionary<string, CircleBarBehaviour> coreBars;
    /// <summary>
    /// Keyed Health, Energy, Food and Light. Light has a panel but no bar, while Scare and Bag have
    /// a bar but no panel.
    /// </summary>
    private static Dictionary<string, UpgradeWindowPanel> coreUpgrades;
    /// <summary>
    /// Holds only the six types CoreWorldParts gives a world arrow; CoreTutorial gives every other
    /// type a null arrow.
    /// </summary>
    private static Dictionary<IngameTutorialTypes, GameObject> tutorialArrows;
    private static Text coreCrystalText;
    private static Transform coreGoldTarget;
    private static Transform coreCrystalTarget;
    private static GameObject coreRollSticker;

    private static void BuildCore() {
        // The main canvas, the popup canvas and the UI arrow parent all get this same 1280 by 720
        // size.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
        LoadingScreen loading = Make<LoadingScreen>(canvas, "LoadingScreen");
        loading.progressBar = Make<Image>(loading.gameObject, "Progress");
        // CoreWorldParts goes first because CoreWorldItems places into itemsInField and
        // CoreTutorial finds TutorialArrows under world. CoreHud and CoreItems must precede
        // CoreControllers, which reads the bars, panels, labels, sleepTimer, itemPrefabs and the
        // gold, crystal and key prefabs.
        CoreWorldParts();
        CoreHud();
        CoreItems();
        CoreControllers();
    }

    private static void CoreWorldParts() {
        itemsInField = Child(world, "ItemsInField").transform;
        enemiesController = Make<EnemiesController>(world, "Enemies");
        enemiesRoot = enemiesController.gameObject;
        tutorialArrows = new Dictionary<IngameTutorialTypes, GameObject>();
        GameObject arrows = Child(world, "TutorialArrows");
        foreach (IngameTutorialTypes type in new[] { IngameTutorialTypes.GO_TO_DIG_PLACE, IngameTutorialTypes.FOOD, IngameTutorialTypes.SLEEP,
                IngameTutorialTypes.BAG, IngameTutorialTypes.FEAR, IngameTutorialTypes.STONE }) {
            // Each arrow is named after its enum value, e.g. FOOD, and starts inactive; WireCore
            // positions it once the kennel exists.
            tutorialArrows[type] = CoreArrow(arrows, type.ToString());
        }
    }

    private static GameObject CoreArrow(GameObject parent, string name) {
        GameObject arrow = Child(parent, name, typeof(IngameTutorialArrow));
        Animator(Child(arrow, "Arrow", typeof(SpriteRenderer)), 1f, "ArrowIdle");
        arrow.SetActive(false);
        return arrow;
    }

    private static void CoreHud() {
        coreBars = new Dictionary<string, CircleBarBehaviour>();
        coreUpgrades = new Dictionary<string, UpgradeWindowPanel>();

        // The light mask over the world: LightController sits on its Image.
        GameObject light = Child(canvas, "Light", typeof(Image));
        lightController = light.AddComponent<LightController>();
        lightController.LightMaterial = CoreMaterial(light, "LightMask");
        lightController.uilightGO = Child(light, "UILight", typeof(Image));
        lightController.LightMaterialUI = CoreMaterial(lightController.uilightGO, "LightMaskUI");
        lightController.sleeplightGO = Child(light, "SleepLight", typeof(Image));
        lightController.lightSleepMaterial = CoreMaterial(lightController.sleeplightGO, "LightMaskSleep");
        lightController.deathTime = 1.5f;
        // Only the main light mask is left active; the UI and sleep lights start off.
        lightController.uilightGO.SetActive(false);
        lightController.sleeplightGO.SetActive(false);

        GameObject top = Child(canvas, "TopPanel", typeof(InterfacePanel));
        GameObject bottom = Child(canvas, "BottomPanel", typeof(InterfacePanel));
        foreach (string bar in new[] { "Health", "Energy", "Food", "Scare", "Bag" }) {
            // The object gets a Bar suffix (HealthBar), but the dictionary key is the bare stat
            // name.
            coreBars[bar] = CoreBar(top, bar + "Bar");
        }
        coreGoldText = Label(top, "Gold");
        coreCrystalText = Label(top, "Crystals");
        coreGoldTarget = Child(top, "GoldTarget").transform;
        coreCrystalTarget = Child(top, "CrystalTarget").transform;
        coreRollSticker = Child(top, "RollSticker", typeof(Image));
        // RollController later finds this label by the name Count, so renaming it breaks that
        // lookup.
        Label(coreRollSticker, "Count");
        coreRollSticker.SetActive(false);
        GameObject ui = Child(canvas, "Interface");
        interfaceController = ui.AddComponent<InterfaceController>();
        // The entry states differ: the top panel starts Hidden and the bottom one Shown.
        interfaceController.topPanel = CorePanel(top, "Hidden");
        interfaceController.bottomPanel = CorePanel(bottom, "Shown");
        interfaceController.TopInterfacePanel = top.GetComponent<InterfacePanel>();
        interfaceController.mainUiCanvas = canvas.GetComponent<Canvas>();
        popupCanvas = Make<Canvas>(canvas, "PopupCanvas");
        popupCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
        interfaceController.popupCanvas = popupCanvas;
        GameObject arrows = Child(canvas, "UiArrows", typeof(RectTransform), typeof(CanvasGroup));
        arrows.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
        interfaceController.uiArrowsParent = arrows.transform;
        interfaceController.uiArrowsParentAlphaGroup = arrows.GetComponent<CanvasGroup>();
        interfaceController.noGoldCloud = Make<NoGoldCloudBehaviour>(canvas, "NoGoldCloud");
        Label(interfaceController.noGoldCloud.gameObject, "Text").text = "UI.NoGold";
        interfaceController.noGoldCloud.gameObject.SetActive(false);
        // The object is made with a RectTransform, so the cast holds; it starts hidden.
        interfaceController.stickerTutorialArrow = (RectTransform)Child(canvas, "StickerTutorialArrow", typeof(RectTransform), typeof(Image)).transform;
        interfaceController.stickerTutorialArrow.gameObject.SetActive(false);
        interfaceController.trashUITransform = Child(canvas, "Trash").transform;

        GameObject stats = Child(canvas, "Stats");
        // Each stat gets two pop-up animators, First and Second, that play the same clip; Bag
        // alone gets one, in a list.
        StatsController statsController = stats.AddComponent<StatsController>();
        (statsController.damageAnimFirst, statsController.damageAnimSecond) = CoreStatAnims(stats, "Damage", "DamageStatAnim");
        (statsController.hpAnimFirst, statsController.hpAnimSecond) = CoreStatAnims(stats, "Health", "universalStatUp");
        (statsController.foodAnimFirst, statsController.foodAnimSecond) = CoreStatAnims(stats, "Food", "universalStatUp");
        (statsController.EnergyAnimFirst, statsController.EnergyAnimSecond) = CoreStatAnims(stats, "Energy", "universalStatUp");
        (statsController.ScareAnimFirst, statsController.ScareAnimSecond) = CoreStatAnims(stats, "Scare", "ScareStatAnim");
        (statsController.EnemyAnimFirst, statsController.EnemyAnimSecond) = CoreStatAnims(stats, "Enemy", "universalStatUp");
        statsController.BagAnimlist = new List<Animator> { CoreStatAnim(stats, "Bag", "ScareStatAnim") };
        // HealthController fetches its DamageAnimation through canvas.transform.Find("DamageRed"),
        // so this name must stay.
        GameObject red = Child(canvas, "DamageRed", typeof(DamageAnimation), typeof(DelayedDisableBehavior));
        red.GetComponent<DamageAnimation>().damagImage = Make<Image>(red, "Image");
        red.GetComponent<DamageAnimation>().maxTime = 0.5f;
        red.GetComponent<DelayedDisableBehavior>().time = 0.6f;
        red.SetActive(false);
        statsController.damageAnimRed = red;

        // The kennel's upgrade window: one panel a stat, a max value and a gold price a level.
        GameObject upgrades = Child(canvas, "UpgradeWindow");
        // One array serves all four panels, and each stat lists five max values against these four
        // prices.
        int[] prices = { 200, 500, 1000, 2000 };
        CoreUpgrade(upgrades, "Health", prices, 200f, 300f, 400f, 600f, 800f);
        CoreUpgrade(upgrades, "Energy", prices, 15f, 20f, 25f, 30f, 40f);
        CoreUpgrade(upgrades, "Food", prices, 100f, 150f, 200f, 250f, 300f);
        CoreUpgrade(upgrades, "Light", prices, 0f, 5f, 10f, 20f, 30f);
        upgrades.SetActive(false);
        GameObject log = Child(canvas, "StatsLog");
        // Only stats with both a bar and an upgrade panel get a log line; a stat without either
        // would throw KeyNotFoundException here.
        foreach (string stat in new[] { "Health", "Energy", "Food" }) {
            StatsLogBehaviour line = Child(log, stat, typeof(Text), typeof(StatsLogBehaviour)).GetComponent<StatsLogBehaviour>();
            line.text = line.GetComponent<Text>();
            line.bar = coreBars[stat];
            line.upgrade = coreUpgrades[stat];
        }

        GameObject depth = Child(canvas, "DepthMeter", typeof(CanvasGroup));
        depthMeter = depth.AddComponent<DepthMeter>();
        depthMeter.canvas = depth.GetComponent<CanvasGroup>();
        depthMeter.offsetToGround = 0.8f;
        depthMeter.scalesTransform = CoreRect(depth, "Scales", 60f, 900f);
        depthMeter.countersTransform = CoreRect(depth, "Counters", 60f, 900f);
        depthMeter.circle = CoreRect(depth, "Circle", 40f, 40f);
        depthMeter.circle.gameObject.AddComponent<DepthMeterIndicator>();
        depthMeter.PanelHeight = 400f;
        // Forty more than PanelHeight, which equals the height of the circle made above: 400 + 40
        // = 440.
        depthMeter.PanelHeightWithCircleOffset = 440f;

        Text fps = Label(canvas, "Fps");
        // The label holds a format pattern rather than a reading; string.Format with 59.94 would
        // give 59.9 FPS.
        fps.text = "{0:F1} FPS";
        fps.gameObject.AddComponent<FpsController>();
        Child(canvas, "AutoSaveIcon", typeof(Image), typeof(AutoSaveIcon)).SetActive(false);

        // Made here so that CoreControllers can hand it to the energy and sleep controllers.
        sleepTimer = Make<SleepTimer>(canvas, "SleepTimer");
        sleepTimer.text = Label(sleepTimer.gameObject, "Time");
        sleepTimer.gameObject.SetActive(false);
    }

    private static Material CoreMaterial(GameObject go, string shader) {
        // The shader is looked up as Custom/ plus the name, e.g. Custom/LightMask. The material is
        // set on the object's Image, so every caller creates the object with an Image.
        Material material = new Material(Shader.Find("Custom/" + shader));
        go.GetComponent<Image>().material = material;
        return material;
    }

    private static RectTransform CoreRect(GameObject parent, string name, float width, float height) {
        // The cast relies on RectTransform being among the child's components.
        RectTransform rect = (RectTransform)Child(parent, name, typeof(RectTransform), typeof(Image)).transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    private static CircleBarBehaviour CoreBar(GameObject parent, string name) {
        CircleBarBehaviour bar = Make<CircleBarBehaviour>(parent, name);
        bar.fill = Make<Image>(bar.gameObject, "Fill");
        // Filled makes the Image draw only part of its sprite, according to its fill amount.
        bar.fill.type = Image.Type.Filled;
        bar.glow = Child(bar.gameObject, "Glow", typeof(Image));
        bar.lowIndicator = Child(bar.gameObject, "Low", typeof(Image));
        bar.glow.SetActive(false);
        bar.lowIndicator.SetActive(false);
        return bar;
    }

    /// <summary>The panel's animator: Shown/Hidden poses, Show/Hide moves ending in OnEndAnimation; "Switch" turns it.</summary>
    private static Animator CorePanel(GameObject panel, string entry) {
        Animator animator = Animator(panel, 0.1f, "Shown", "Hidden");
        animator.AddClip(Clip("Show", 0.5f, (0.5f, "OnEndAnimation")));
        animator.AddClip(Clip("Hide", 0.5f, (0.5f, "OnEndAnimation")));
        // From no state the animator enters the given pose, and each Switch then flips it. From
        // Shown, Switch plays Hide for 0.5 with OnEndAnimation at its end and settles in Hidden;
        // Switch again plays Show and settles in Shown.
        animator.AddTransition(null, entry);
        animator.AddTransition("Shown", "Hide", "Switch");
        animator.AddTransition("Hide", "Hidden");
        animator.AddTransition("Hidden", "Show", "Switch");
        animator.AddTransition("Show", "Shown");
        panel.GetComponent<InterfacePanel>().animator = animator;
        return animator;
    }

    private static (Animator, Animator) CoreStatAnims(GameObject parent, string name, string state) {
        // Names take the stat plus First or Second, e.g. DamageFirst and DamageSecond, and both
        // play the same state.
        return (CoreStatAnim(parent, name + "First", state), CoreStatAnim(parent, name + "Second", state));
    }

    /// <summary>A stat pop-up: its clip ends by switching its object off (Disabler).</summary>
    private static Animator CoreStatAnim(GameObject parent, string name, string state) {
        GameObject go = Child(parent, name, typeof(Image), typeof(Disabler));
        // The Disabler points at its own object, so the Disable event at the clip's end switches
        // the pop-up off; it starts inactive.
        go.GetComponent<Disabler>().go = go;
        Animator animator = go.AddComponent<Animator>();
        animator.AddClip(Clip(state, 1f, (1f, "Disable")));
        go.SetActive(false);
        return animator;
    }

    private static void CoreUpgrade(GameObject parent, string stat, int[] prices, params float[] maxValues) {
        UpgradeWindowPanel panel = Make<UpgradeWindowPanel>(parent, stat);
        panel.maxValues = maxValues;
        panel.prices = prices;
        panel.levelText = Label(panel.gameObject, "Level");
        panel.priceText = Label(panel.gameObject, "Price");
        // Stored under the bare stat name, which is how the log lines and the controllers find
        // their panel.
        coreUpgrades[stat] = panel;
    }

    private static string CoreGuid(string name) {
        // MD5 of the UTF-8 name yields exactly the 16 bytes a Guid needs, so a name gives the same
        // GUID on every run. The item/, world/ and wear/ prefixes keep kinds apart, so item/X and
        // world/X differ.
        return new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(name))).ToString();
    }

    /// <summary>An item kind (AbstractItem prefab) under the resource path, with its GUID and price tag.</summary>
    private static T CoreItem<T>(string name, ItemBehaviour world, BuyAbleItem.CurrencyType currency, int cost, string storeId = null) where T : AbstractItem {
        GameObject go = new GameObject(name);
        go.AddComponent<GuidForObject>().guid = CoreGuid("item/" + name);
        T item = go.AddComponent<T>();
        // The item name with an Items. prefix, e.g. Items.TNT.
        item.Name = "Items." + name;
        item.icon = Blank(name);
        item.worldItem = world;
        item.storeID = storeId;
        // A cost of 0 leaves buyAbleParams unset, as for Gold and Crystal. puttingInSlot is false
        // only for Real currency: TNT at 15 gold goes into a slot, GoldPack1 at 1 Real does not.
        if (cost > 0) {
            item.buyAbleParams = new BuyAbleItem {
                Currency = currency, Cost = cost, puttingInSlot = currency != BuyAbleItem.CurrencyType.Real,
                description = "Items." + name + ".Description"
            };
        }
        // Registered as Items/<name>, and also kept in itemPrefabs under the bare name.
        Resources.Register(ItemsPath + "/" + name, go);
        itemPrefabs[name] = item;
        return item;
    }

    /// <summary>
    /// A world item prefab: body, sprite with the pick-up clip (its middle calls Action), pick-up
    /// trigger, sell price label and count label.
    /// </summary>
    private static T CoreWorldItem<T>(string name, int price) where T : ItemBehaviour {
        GameObject go = EngineHost.Asset(new GameObject(name));
        go.AddComponent<GuidForObject>().guid = CoreGuid("world/" + name);
        // The body's box is 0.5 square; the pick-up trigger below is larger, at 0.8.
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        go.AddComponent<Rigidbody2D>();
        T item = go.AddComponent<T>();
        item.price = price;
        item.SpriteRenderer = Make<SpriteRenderer>(go, "Sprite");
        item.SpriteRenderer.sprite = Blank(name);
        item.SpriteRenderer.gameObject.AddComponent<Animation>().AddClip(Clip("GetItemAnim", 0.5f, (0.25f, "Action")), "GetItemAnim");
        item.PickupTrigger = Child(go, "PickupTrigger", typeof(BoxCollider2D), typeof(ItemPickupTrigger));
        item.PickupTrigger.GetComponent<BoxCollider2D>().isTrigger = true;
        item.PickupTrigger.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // The trigger keeps a reference back to the item component on the same prefab.
        item.PickupTrigger.GetComponent<ItemPickupTrigger>().item = item;
        item.SellAnimationCost = Child(go, "SellCost");
        Make<TextMesh>(item.SellAnimationCost, "Text");
        item.SellAnimationCost.SetActive(false);
        item.countText = Make<TextMesh>(go, "Count");
        item.countText.gameObject.SetActive(false);
        item.Animation = go.AddComponent<Animation>();
        item.Animation.AddClip(Clip("SellItemAnim", 0.5f, (0.5f, "OnSellEnd")), "SellItemAnim");
        // Appended in creation order, which makes worldItemPrefabs[0] the UseableItem made first
        // in CoreItems.
        worldItemPrefabs.Add(item);
        return item;
    }

    /// <summary>The highlight behind a found item: a glow, a top plate and its text.</summary>
    private static GameObject CoreSpecial(string kind, out GameObject top, out GameObject topText) {
        // The plate and its text are separate assets, not children of the glow, and are named
        // after the kind, e.g. SpecialTeleportTop.
        top = EngineHost.Asset(new GameObject("Special" + kind + "Top", typeof(SpriteRenderer)));
        topText = EngineHost.Asset(new GameObject("Special" + kind + "TopText", typeof(TextMesh)));
        topText.GetComponent<TextMesh>().text = "UI.Special." + kind;
        return EngineHost.Asset(new GameObject("Special" + kind, typeof(SpriteRenderer)));
    }

    private static T CorePlace<T>(T prefab, Transform parent, float x, float y) where T : Component {
        // The copy is set to z 0 and renamed to the prefab's name, so placed finds carry plain
        // names like Bone.
        T placed = UnityEngine.Object.Instantiate(prefab, parent);
        placed.transform.position = new Vector3(x, y, 0f);
        placed.name = prefab.name;
        return placed;
    }

    private static void CoreItems() {
        worldItemPrefabs = new List<ItemBehaviour>();
        itemPrefabs = new Dictionary<string, AbstractItem>();
        // This one world item serves TNT, MasterKey, Pickaxe, Shovel and Lamp alike.
        ItemBehaviour useable = CoreWorldItem<ItemBehaviour>("UseableItem", 0);
        CoreItem<TNTBehaviour>("TNT", useable, BuyAbleItem.CurrencyType.Gold, 15);
        CoreItem<MasterKey>("MasterKey", useable, BuyAbleItem.CurrencyType.Crystal, 5);
        CoreItem<SimpleItem>("Pickaxe", useable, BuyAbleItem.CurrencyType.Gold, 100);
        CoreItem<SimpleItem>("Shovel", useable, BuyAbleItem.CurrencyType.Gold, 150);
        CoreItem<SimpleItem>("Lamp", useable, BuyAbleItem.CurrencyType.Gold, 250);
        int[] gold = { 1000, 5000, 20000 };
        int[] crystals = { 10, 50, 200 };
        for (int i = 0; i < 3; i++) {
            // Each pass makes one gold pack and one crystal pack. With i = 0, GoldPack1 costs 1
            // Real, has store id gold_pack_1 and holds 1000 gold; with i = 2, CrystalPack3 costs
            // 3, has crystal_pack_3 and holds 200 crystals. WireCore collects these store ids for
            // billing.
            CoreItem<GoldAsGoods>("GoldPack" + (i + 1), null, BuyAbleItem.CurrencyType.Real, i + 1, "gold_pack_" + (i + 1)).money = gold[i];
            CoreItem<CrystalsAsGoods>("CrystalPack" + (i + 1), null, BuyAbleItem.CurrencyType.Real, i + 1, "crystal_pack_" + (i + 1)).money = crystals[i];
        }
        goldWorldItem = CoreWorldItem<ItemBehaviour>("GoldItem", 0);
        goldWorldItem.isGoldItem = true;
        // Gold costs 0, so it gets no price tag, and it is marked countable; Crystal below is made
        // the same way.
        goldWorldItem.useableItem = CoreItem<GoldAsGoods>("Gold", null, BuyAbleItem.CurrencyType.Gold, 0);
        goldWorldItem.useableItem.countableItem = true;
        crystalWorldItem = CoreWorldItem<ItemBehaviour>("CrystalItem", 0);
        crystalWorldItem.isCrystalItem = true;
        crystalWorldItem.useableItem = CoreItem<CrystalsAsGoods>("Crystal", null, BuyAbleItem.CurrencyType.Crystal, 0);
        crystalWorldItem.useableItem.countableItem = true;
        keyPrefabs = new List<KeyBehaviour> { CoreWorldItem<KeyBehaviour>("Key1", 0), CoreWorldItem<KeyBehaviour>("Key2", 0), CoreWorldItem<KeyBehaviour>("Key3", 0) };
        foreach (FrameTutorialTypes type in Enum.GetValues(typeof(FrameTutorialTypes))) {
            // One blank sprite for each FrameTutorialTypes value, registered under its name, e.g.
            // FrameTutorial/FrameSprites/COLLECTIONS.
            Resources.Register("FrameTutorial/FrameSprites/" + type, Blank(type.ToString()));
        }
    }

    private static void CoreControllers() {
        // Everything is made under the controllers object, and each cross-link below is set only
        // after both of its ends exist.
        GameObject c = controllers;
        Make<DBController>(c, "DBController");
        Make<SaveController>(c, "SaveController");
        Make<UIEvents>(c, "UIEvents");
        Make<ApplicationController>(c, "ApplicationController");
        Make<PushNotifyController>(c, "PushNotifyController");
        Make<SocialWindowsController>(c, "SocialWindowsController");
        Make<BillingController>(c, "BillingController");
        CoreSounds(c);
        Make<BuffController>(c, "BuffController");
        Make<SlowDogController>(c, "SlowDogController");
        Make<VegetableAutoSleepController>(c, "VegetableAutoSleepController");
        Make<AutoEatController>(c, "AutoEatController");

        moneyController = Make<MoneyController>(c, "MoneyController");
        moneyController.MoneyText = new List<Text> { coreGoldText };
        moneyController.FlyGoldTarget = coreGoldTarget;
        moneyController.Icon = Blank("Gold");
        moneyController.moneyAnimation = EngineHost.Asset(new GameObject("MoneyAnimation"));
        Make<TextMesh>(moneyController.moneyAnimation, "Text");
        moneyController.UiCamera = canvas.transform;
        moneyController.canvas = canvas.GetComponent<Canvas>();
        crystalController = Make<CrystalController>(c, "CrystalController");
        crystalController.CrystalText = new List<Text> { coreCrystalText };
        crystalController.FlyCrystalTarget = coreCrystalTarget;
        crystalController.Icon = Blank("Crystal");

        HealthController health = Make<HealthController>(c, "HealthController");
        health.Bar = coreBars["Health"];
        health.Upgrader = coreUpgrades["Health"];
        health.FallDamageForCells = new[] { 0, 0, 20, 40, 80, 160, 320 };
        // Found by the name DamageRed that CoreHud gave the red flash.
        health.damageAnimation = canvas.transform.Find("DamageRed").GetComponent<DamageAnimation>();
        energyController = Make<EnergyController>(c, "EnergyController");
        energyController.Bar = coreBars["Energy"];
        energyController.Upgrader = coreUpgrades["Energy"];
        energyController.timer = sleepTimer;
        foodController = Make<FoodController>(c, "FoodController");
        foodController.Bar = coreBars["Food"];
        foodController.Upgrader = coreUpgrades["Food"];
        foodController.debugModify = 1f;
        sleepController = Make<SleepController>(c, "SleepController");
        sleepController.timer = sleepTimer;
        // A single sleep controller is shared by the energy, food and light controllers.
        energyController.sleepController = sleepController;
        foodController.SleepController = sleepController;
        lightController.sleepController = sleepController;
        lightController.Upgrader = coreUpgrades["Light"];
        Make<ScareController>(c, "ScareController").Bar = coreBars["Scare"];

        deathController = Make<DeathContoller>(c, "DeathContoller");
        deathController.RevivePrice = new[] { 3, 6, 9, 12 };
        deathController.respCrystalPrice = 1;
        // Likewise, one death controller serves energy, food and light.
        energyController.deathController = deathController;
        foodController.deathContoller = deathController;
        lightController.deathController = deathController;

        CoreInventory(c);
        CoreWorldItems(c);
        Make<BagController>(c, "BagController").BagBar = coreBars["Bag"];
        Make<CollectionController>(c, "CollectionController");
        chestController = Make<ChestController>(c, "ChestController");
        stonesController = Make<StonesController>(c, "StonesController");
        UseableItemController useables = Make<UseableItemController>(c, "UseableItemController");
        // TNT is the only item given to the useable item controller.
        useables.items = new List<AbstractItem> { itemPrefabs["TNT"] };
        useables.placedParent = Child(world, "PlacedItems").transform;

        WearController wears = Make<WearController>(c, "WearController");
        // Cap takes slot hat and Glasses slot eyes; CoreWear sets attach to the lowercased name.
        wears.wears = new List<WearBehaviour> { CoreWear(wears.gameObject, "Cap", "hat"), CoreWear(wears.gameObject, "Glasses", "eyes") };
        ActionsController actions = Make<ActionsController>(c, "ActionsController");
        // action_energy costs 50 crystals and carries no wear; action_cap costs 100 and carries
        // the Cap.
        actions.actions = new[] { CoreAction(actions.gameObject, "action_energy", 50, null), CoreAction(actions.gameObject, "action_cap", 100, wears.wears[0]) };
        Make<AchievementsController>(c, "AchievementsController");
        adminWallController = Make<AdminWallController>(c, "AdminWallController");
        adminWallController.leftX = -1;
        adminWallController.rightX = Map.Width;
        // The bounds come from the map's size; for example, a Map.Depth of 30 gives bottomY = 1 -
        // 30 = -29.
        adminWallController.bottomY = 1 - Map.Depth;
        RollController roll = Make<RollController>(c, "RollController");
        roll.sticker = coreRollSticker.transform;
        // Found by the label name Count that CoreHud gave the roll sticker.
        roll.countText = coreRollSticker.transform.Find("Count").GetComponent<Text>();
        frameTutorialController = Make<FrameTutorialController>(c, "FrameTutorialController");
        CoreTutorial(c);
    }

    private static void CoreSounds(GameObject parent) {
        SoundsController sounds = Make<SoundsController>(parent, "SoundsController");
        // Four sources are added and then assigned in order: main, ui, secondary, idle.
        AudioSource[] sources = Enumerable.Range(0, 4).Select(i => sounds.gameObject.AddComponent<AudioSource>()).ToArray();
        (sounds.mainSource, sounds.uiSource, sounds.secondarySource, sounds.idleSource) = (sources[0], sources[1], sources[2], sources[3]);
        // One entry for each AudioTypes value except NONE; its clip and its description are both
        // named after the value.
        sounds.sounds = Enum.GetValues(typeof(AudioTypes)).Cast<AudioTypes>().Where(t => t != AudioTypes.NONE)
            .Select(t => new AudioEntry { code = t, sound = new AudioClip(t.ToString(), 1f), description = t.ToString() }).ToArray();
        // Each list gets two clips, e.g. Idle1 and Idle2.
        Func<string, AudioClip[]> clips = name => new[] { new AudioClip(name + "1", 2f), new AudioClip(name + "2", 2f) };
        sounds.idleClips = clips("Idle");
        sounds.fearIdleClips = clips("FearIdle");
        sounds.smellClips = clips("Smell");
        sounds.ofOfClips = clips("OfOf");
        sounds.peeClips = clips("Pee");
        sounds.fearClips = clips("Fear");
        sounds.damageFearClips = clips("DamageFear");
    }

    private static void CoreInventory(GameObject parent) {
        inventoryController = Make<InventoryItemsController>(parent, "InventoryItemsController");
        inventoryController.resourcePath = ItemsPath;
        inventoryController.GoldAsGood = goldWorldItem;
        inventoryController.crystalAsGood = crystalWorldItem;
        inventoryController.keysPrefabs = keyPrefabs;
        inventoryController.crystalsForUnlockBlock = new[] { 0, 0, 0, 10, 20, 30 };
        // A new inventory starts with two TNT; the chest default holds a pickaxe, two TNT and a
        // master key.
        inventoryController.defaultItemsInventory = new[] { new ItemData(itemPrefabs["TNT"], 2) };
        inventoryController.RandomDefaultItem = itemPrefabs["Pickaxe"];
        inventoryController.RandomReplaceDefaultItems = new[] { itemPrefabs["Pickaxe"], itemPrefabs["Shovel"], itemPrefabs["Lamp"] };
        inventoryController.defaultItemsChest = new[] {
            new ItemData(itemPrefabs["Pickaxe"], 1), new ItemData(itemPrefabs["TNT"], 2), new ItemData(itemPrefabs["MasterKey"], 1)
        };
    }

    /// <summary>
    /// ItemsController: the collection items and the other finds, the highlight prefabs, and the
    /// items buried in the field at the start of a new game.
    /// </summary>
    private static void CoreWorldItems(GameObject parent) {
        itemsController = Make<ItemsController>(parent, "ItemsController");
        itemsController.ItemsInField = itemsInField;
        Collection fossils = Make<Collection>(itemsController.gameObject, "Fossils");
        fossils.collectionName = "Collections.Fossils";
        // price rises before each fossil: Bone 30, Skull 40, Ammonite 50, Tooth 60. The plain
        // finds then count down from 60: Can 55, Bottle 50, Boot 45, Coin 40.
        int price = 20;
        foreach (string name in new[] { "Bone", "Skull", "Ammonite", "Tooth" }) {
            ItemBehaviour found = CoreWorldItem<ItemBehaviour>(name, price += 10);
            found.AchievmentGroup = fossils;
            // Each fossil carries a 0.8 square FrameTutorialTrigger of type COLLECTIONS.
            Trigger(Child(found.gameObject, "FrameTutorialTrigger", typeof(FrameTutorialTrigger)), 0.8f, 0.8f).GetComponent<FrameTutorialTrigger>().type = FrameTutorialTypes.COLLECTIONS;
            itemsController.items.Add(found);
        }
        foreach (string name in new[] { "Can", "Bottle", "Boot", "Coin" }) {
            itemsController.prefabs.Add(CoreWorldItem<ItemBehaviour>(name, price -= 5));
        }
        // RollBall joins the prefabs after Can, Bottle, Boot and Coin, so indices 0 to 3 below
        // still mean the plain finds.
        ItemBehaviour ball = CoreWorldItem<ItemBehaviour>("RollBall", 0);
        ball.isRollBallItem = true;
        itemsController.prefabs.Add(ball);
        ItemsController items = itemsController;
        items.specialTeleport = CoreSpecial("Teleport", out items.specialTeleportTop, out items.specialTeleportTopText);
        items.specialQuest = CoreSpecial("Quest", out items.specialQuestTop, out items.specialQuestTopText);
        items.specialCollection = CoreSpecial("Collection", out items.specialCollectionTop, out items.specialCollectionTopText);
        // items[0] is Bone, items[1] Skull, prefabs[0] Can and prefabs[1] Bottle. The UseableItem
        // copy must stay the last entry.
        var buried = new (ItemBehaviour prefab, float x, float y)[] {
            (items.items[0], 6f, -1f), (items.prefabs[0], 7f, -2f), (items.prefabs[1], 9f, -3f), (items.items[1], 12f, -4f),
            (ball, 14f, -2f), (goldWorldItem, 10f, -1f), (crystalWorldItem, 11f, -5f), (keyPrefabs[0], 8f, -1f), (worldItemPrefabs[0], 5f, -3f)
        };
        foreach (var item in buried) {
            CorePlace(item.prefab, itemsInField, item.x, item.y);
        }
        // The last child is taken to be the UseableItem copy placed last by the loop above, and it
        // becomes a TNT find with the TNT icon. If another entry came last, that entry would be
        // turned into TNT instead.
        ItemBehaviour tnt = itemsInField.GetChild(itemsInField.childCount - 1).GetComponent<ItemBehaviour>();
        tnt.IsUseableItem = true;
        tnt.useableItem = itemPrefabs["TNT"];
        tnt.SpriteRenderer.sprite = tnt.useableItem.icon;
        // Plain finds left of the bone, along rows -1 and -2: with it the first nine fill the bag, the last finds it full.
        for (int i = 0; i < 10; i++) {
            // i % 2 alternates Boot and Coin. For i below 6, x steps down from 5 to 0 on row -1;
            // the rest take x 0 to 3 on row -2. Example: i = 7 puts a Coin at (1, -2).
            CorePlace(items.prefabs[2 + i % 2], itemsInField, i < 6 ? 5 - i : i - 6, i < 6 ? -1f : -2f);
        }
    }

    private static WearBehaviour CoreWear(GameObject parent, string name, string slot) {
        WearBehaviour wear = Make<WearBehaviour>(parent, name);
        wear.guid = CoreGuid("wear/" + name);
        wear.icon = Blank(name);
        wear.slot = new WearSlot { slot = slot };
        wear.attach = name.ToLowerInvariant();
        return wear;
    }

    private static ActionBehaviour CoreAction(GameObject parent, string storeId, int crystals, WearBehaviour wear) {
        ActionBehaviour action = Make<ActionBehaviour>(parent, storeId);
        action.storeID = storeId;
        action.crystalsCount = crystals;
        // An action without a wear counts as energy, and every action gets the WEEK energy type.
        action.isEnergy = wear == null;
        action.energyType = UnlimEnergyType.WEEK;
        action.wear = wear;
        return action;
    }

    /// <summary>The in-game tutorial: one entry a tutorial type, with its hint and its arrows.</summary>
    private static void CoreTutorial(GameObject parent) {
        ingameTutorial = Make<IngameTutorial>(parent, "IngameTutorial");
        ingameTutorial.tnt = itemPrefabs["TNT"];
        ingameTutorial.inventoryCanvas = popupCanvas;
        GameObject uiArrows = interfaceController.uiArrowsParent.gameObject;
        // The screen arrow and the inventory arrow hang under the UI arrows parent and start
        // hidden.
        ingameTutorial.tutorialArrowForScreen = Make<BeaconFlagBehaviour>(uiArrows, "ScreenArrow");
        ingameTutorial.tutorialArrowForScreen.gameObject.SetActive(false);
        ingameTutorial.inventoryArrow = Make<InventoryTutorialArrow>(uiArrows, "InventoryArrow");
        Animator(Child(ingameTutorial.inventoryArrow.gameObject, "Arrow", typeof(Image)), 1f, "ArrowIdle");
        ingameTutorial.inventoryArrow.gameObject.SetActive(false);
        // The parent of the world arrows made in CoreWorldParts, found by name.
        GameObject arrows = world.transform.Find("TutorialArrows").gameObject;
        IngameTutorialTypes[] kennel = { IngameTutorialTypes.FOOD, IngameTutorialTypes.SLEEP, IngameTutorialTypes.BAG };
        // Every IngameTutorialTypes value gets an entry, and its text numbers from 1, so a value
        // of 0 gives Tutorial.Message.1. The kennel types FOOD, SLEEP and BAG also get a second
        // arrow, e.g. FOODSecond; other types get none.
        ingameTutorial.tutorial = Enum.GetValues(typeof(IngameTutorialTypes)).Cast<IngameTutorialTypes>()
            .Select(type => new IngameTutorailEntry {
                type = type,
                text = "Tutorial.Message." + ((int)type + 1),
                arrow = tutorialArrows.TryGetValue(type, out GameObject arrow) ? arrow : null,
                isKennelTutorial = kennel.Contains(type),
                secondArrow = kennel.Contains(type) ? CoreArrow(arrows, type + "Second") : null
            }).ToArray();
    }

    /// <summary>
    /// Must run after every field it reads is set; otherwise the controllers receive null. Last, it
    /// sets the billing products from every store id on items, actions and UnlimEnergyBehaviour
    /// rows, inactive objects included. Empty ids are dropped and duplicates removed, and each
    /// product is priced at 0.99 with the symbol $.
    /// </summary>
    private static void WireCore() {
        chestController.boxPrefabs = boxPrefabs;
        chestController.boxesParent = boxesParent;
        stonesController.roundStonePrefab = roundStonePrefab;
        stonesController.squareStonePrefab = squareStonePrefab;
        stonesController.stonePartsPrefab = stonePartsPrefab;
        stonesController.stoneSprites = stoneSprites;
        stonesController.stonesParent = stonesParent;
        adminWallController.wallPrefab = squareStonePrefab;
        adminWallController.parent = stonesParent;
        enemiesController.prefabs = enemyPrefabs;
        deathController.Button = respawnButton;
        deathController.timerResp = respawnTimer;
        deathController.TimeText = respawnTimeText;
        deathController.respCost = respawnCostText;
        deathController.dogAnimator = dogAnimator;
        deathController.kennelTrigger = kennelTrigger;
        energyController.dogBehaviour = dog;
        foodController.dogBehaviour = dog;
        sleepController.SleepTrigger = kennelTrigger;
        interfaceController.kennelTrigger = kennelTrigger;
        ingameTutorial.kennel = kennelTrigger;
        depthMeter.dogTransform = dog.transform;
        lightController.standartCanvas = mainCamera;
        interfaceController.UniversalAlertWindow = alertWindow;
        frameTutorialController.window = frameTutorialWindow;
        inventoryController.itemPanelController = itemPanel;
        inventoryController.keySticker = keysSticker;
        deathController.healScreen = healScreen;
        ingameTutorial.text = tutorialText;
        ingameTutorial.inventory = itemPanel;
        // The arrows: over the kennel, over its buttons, and over the dig place beside it.
        Vector3 kennel = kennelTrigger.transform.position;
        foreach (var arrow in tutorialArrows) {
            // Example: a kennel at (4, 0, 0) puts the dig-place arrow at (7, 1, 0) and every other
            // world arrow at (4, 2, 0).
            arrow.Value.transform.position = kennel + (arrow.Key == IngameTutorialTypes.GO_TO_DIG_PLACE ? new Vector3(3f, 1f, 0f) : new Vector3(0f, 2f, 0f));
        }
        foreach (IngameTutorailEntry entry in ingameTutorial.tutorial.Where(e => e.secondArrow != null)) {
            // Only the kennel types have a second arrow; with the same kennel, it lands at (5,
            // 1.5, 0).
            entry.secondArrow.transform.position = kennel + new Vector3(1f, 1.5f, 0f);
        }

        // The store's products: every store id that the items, the offers and the shop rows sell.
        NPSettings.Billing.Products = itemPrefabs.Values.Select(item => item.storeID)
            .Concat(controllers.GetComponentsInChildren<ActionBehaviour>(true).Select(action => action.storeID))
            .Concat(canvas.GetComponentsInChildren<UnlimEnergyBehaviour>(true).Select(row => row.storeID))
            .Where(id => !string.IsNullOrEmpty(id)).Distinct()
            .Select(id => new BillingProduct {
                ProductIdentifier = id, Price = 0.99f, CurrencySymbol = "$"
            }).ToArray();
    }
}
