/*
 * Builds the playable world in code: the dug map and its block templates, the dog with its camera,
 * the kennel, the portal, the daily bonus chest, the spawners, stones, enemies and boxes, and sets
 * their references to each other. BuildWorld makes the objects and fills the static fields.
 * WireWorld then reads those fields (portal, portalTrigger, enemyPrefabs) to place the portal
 * parts and the sleeping enemies, so it must follow BuildWorld. Inside BuildWorld the dog comes
 * early because the camera, the kennel stickers and the portal trigger all take its parts. Objects
 * meant to be copied are made through Asset, and placed ones as children of world through Sub or
 * At.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.FSM;
using Dog.Behaviors;
using SeventyOneSquared;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 618 // the block templates' parts are set as the scene sets them

public static partial class Scene {
    /// <summary>
    /// World x of the kennel: the dog and its arrow start over it, the quest trigger sits at 3.5
    /// and the sell place at 11.
    /// </summary>
    private const float KennelX = 6f;
    /// <summary>
    /// World x of the portal; its keeper stands 2 to the left, at 44 - 2 = 42.
    /// </summary>
    private const float PortalX = 44f;

    private static Camera mainCamera;
    private static Map map;
    private static MapController mapController;
    private static DogBehaviour dog;
    private static DogAnimator dogAnimator;
    private static PlayerController player;
    private static DogArrow dogArrow;
    private static MultipleTrigger kennelTrigger;
    private static KennelSticker respawnButton;
    private static KennelSticker respawnTimer;
    private static Text respawnTimeText;
    private static Text respawnCostText;
    private static PortalController portal;
    private static PortalTrigger portalTrigger;
    private static DailyBonusController dailyBonus;
    private static DropStoneBehaviour roundStonePrefab;
    private static SquareStoneBehaviour squareStonePrefab;
    private static GameObject stonePartsPrefab;
    /// <summary>
    /// Three sprites, Stone0 to Stone2: the round stone takes the first and the square stone the
    /// second.
    /// </summary>
    private static Sprite[] stoneSprites;
    private static Transform stonesParent;
    /// <summary>
    /// Slug at index 0 and flying slug at index 1; WireWorld picks them by these indices.
    /// </summary>
    private static EnemyBehaviour[] enemyPrefabs;
    private static Transform boxesParent;
    private static BoxBehaviour[] boxPrefabs;

    private static void BuildWorld() {
        BuildMap();
        // Must come before the camera and before BuildKennel and BuildPortal: the stickers read
        // the dog's skeleton renderers, the kennel sets player.spawnPoint and the portal trigger
        // gets dog.
        BuildDog();
        // The camera follows the dog, held under it: the dog faces by flipping its skeleton, not its transform.
        mainCamera = Sub(dog.gameObject, "Main Camera", typeof(Camera)).GetComponent<Camera>();
        mainCamera.tag = "MainCamera";
        // Ten units behind the dog on z, so the dog and the world lie in front of the camera;
        // orthographic size 5 shows 10 world units from bottom to top.
        mainCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
        mainCamera.orthographicSize = 5f;
        BuildKennel();
        BuildPortal();
        BuildDailyBonus();
        BuildSpawners();
        BuildStones();
        // The ground slug gets 3 health and 60 attack damage, the flying slug 2 and 40 (see
        // Enemy).
        enemyPrefabs = new[] { Enemy("Slug", EnemiesTypes.Slug, false), Enemy("FlyingSlug", EnemiesTypes.FlyingSlug, true) };
        BuildBoxes();

        // Two torches deep underground, at depths 30 and 55.
        foreach (Vector2 p in new[] { new Vector2(26f, -30f), new Vector2(12f, -55f) }) {
            At(world, "Torch", p, typeof(SpriteRenderer), typeof(LighterBehaviour));
        }
        // The bush stands at x 2 with a 1.5-wide surface trigger.
        Surface(At(world, "Bush", new Vector2(2f, 1f), typeof(QuestBushTrigger)), 1.5f);
        // Quest trigger at x 3.5; its canvas child is stored on the trigger and starts hidden.
        GameObject quest = Surface(At(world, "QuestTrigger", new Vector2(KennelX - 2.5f, 1f), typeof(QuestTrigger)), 1f);
        (quest.GetComponent<QuestTrigger>().Canvas = Sub(quest, "QuestCanvas", typeof(Canvas))).SetActive(false);

        // Sell place at x 11; its hint cloud sits one unit above it and starts inactive (see
        // Cloud).
        GameObject sell = Surface(At(world, "SellPlace", new Vector2(KennelX + 5f, 1f), typeof(ItemSellCloudBehaviour)), 1f);
        sell.GetComponent<ItemSellCloudBehaviour>().anim = Cloud(sell, "Cloud");
    }

    private static void WireWorld() {
        // portal and portalTrigger come from BuildPortal and enemyPrefabs from BuildWorld, so this
        // method must run after BuildWorld.
        portalTrigger.sleepController = sleepController;
        // The portal parts buried in the field; their prefabs let a saved game make them again.
        foreach (var (i, x, y) in new[] { (0, 38f, -1f), (1, 40f, -1f), (2, 36f, -1f), (3, 34f, -1f), (4, 32f, -1f) }) {
            // Part i gets prefab i: part 0 at x 38, part 1 at 40, then 36, 34 and 32, all at y -1.
            CorePlace(portal.partsPrefabs[i], itemsInField, x, y);
        }
        // All five part prefabs are added to itemsController.prefabs once the loop has placed
        // them.
        itemsController.prefabs.AddRange(portal.partsPrefabs);
        // Sleeping enemies placed in the scene, taken by a new game.
        foreach (var (prefab, x, y) in new[] { (enemyPrefabs[0], 20f, -12f), (enemyPrefabs[1], 34f, -25f) }) {
            // Copies go under enemiesRoot, and the name is reset so that the copy does not keep
            // Unity's "(Clone)" suffix.
            EnemyBehaviour placed = UnityEngine.Object.Instantiate(prefab, enemiesRoot.transform);
            placed.name = prefab.name;
            // The slug lands at (20, -12) and the flying slug at (34, -25).
            placed.transform.position = new Vector3(x, y, 0f);
        }
    }

    private static void BuildMap() {
        // Map and MapController share one object, and the block templates and parts hang under it.
        GameObject go = Sub(world, "Map", typeof(Map), typeof(MapController));
        map = go.GetComponent<Map>();
        mapController = go.GetComponent<MapController>();
        mapController.ParentInHierarchy = Sub(go, "Blocks");
        // Blanks gives numbered sprites, for example TopShadow0 to TopShadow2 and TopGrass0 to
        // TopGrass3.
        mapController.TopShadowSprites = Blanks("TopShadow", 3);
        mapController.TopGrassSprites = Blanks("TopGrass", 4);
        map.borderSprites = Blanks("Border", 4);

        // Templates and the parts blocks copy or pool from; the parts stay out of the templates,
        // so that a block's copy holds only what each block owns.
        GameObject templates = Sub(go, "Templates");
        GameObject parts = Sub(go, "Parts");
        // An inactive Parts holder hides every picture under it, so the shared part pictures never
        // show at the map's origin by themselves.
        parts.SetActive(false);

        // The filled block is the only template with a solid collider: Template adds the
        // BoxCollider2D, and the next line picks it up.
        FilledBlockController filled = Template<FilledBlockController>(templates, "FilledFull", "Ground", typeof(BoxCollider2D));
        filled.collider = filled.GetComponent<BoxCollider2D>();
        // TopShadowMask is the one picture made under the template itself, so every copy of the
        // filled block carries its own; the other pictures go under parts.
        filled.TopShadowMask = Pic(filled.gameObject, "TopShadowMask", 0f, 0.5f);
        filled.TopShadow = Pic(parts, "TopShadow", 0f, 0.5f);
        filled.Grass = Pic(parts, "Grass", 0f, 0.6f);
        // The four fills sit in the block's corners, 0.4 from its centre on each axis.
        filled.LeftTopFill = Pic(parts, "LeftTopFill", -0.4f, 0.4f);
        filled.RightTopFill = Pic(parts, "RightTopFill", 0.4f, 0.4f);
        filled.LeftBottomFill = Pic(parts, "LeftBottomFill", -0.4f, -0.4f);
        filled.RightBottomFill = Pic(parts, "RightBottomFill", 0.4f, -0.4f);
        filled.Stones = Pic(parts, "FilledStones", 0f, 0f);
        map.FilledFull = filled;

        EmptyBlockController empty = Template<EmptyBlockController>(templates, "EmptyFull", "Dug");
        // Borders sit 0.45 from the centre, just inside ±0.5, and the O-corners take both offsets.
        empty.topBorder = Pic(parts, "TopBorder", 0f, 0.45f);
        empty.leftBorder = Pic(parts, "LeftBorder", -0.45f, 0f);
        empty.rightBorder = Pic(parts, "RightBorder", 0.45f, 0f);
        empty.bottomBorder = Pic(parts, "BottomBorder", 0f, -0.45f);
        empty.leftTopOCorner = Pic(parts, "LeftTopOCorner", -0.45f, 0.45f);
        empty.rightTopOCorner = Pic(parts, "RightTopOCorner", 0.45f, 0.45f);
        empty.leftBottomOCorner = Pic(parts, "LeftBottomOCorner", -0.45f, -0.45f);
        empty.rightBottomOCorner = Pic(parts, "RightBottomOCorner", 0.45f, -0.45f);
        empty.Stones = Pic(parts, "EmptyStones", 0f, 0f);
        // Dino is kept as a GameObject rather than a SpriteRenderer, unlike the other parts.
        empty.Dino = Pic(parts, "Dino", 0f, 0f).gameObject;
        map.EmptyFull = empty;

        TopBlockController top = Template<TopBlockController>(templates, "TopFull", "Dug");
        GameObject topGo = top.gameObject;
        // The four hole sprites are kept as loose sprites, with no renderer of their own.
        top.LeftHoleSprite = Blank("HoleLeft");
        top.RightHoleSprite = Blank("HoleRight");
        top.SingleHoleSprite = Blank("HoleSingle");
        top.FullHoleSprite = Blank("HoleFull");
        // Hole, both hole edges and the colliders are children of the template, so each copy of
        // the top block owns them; the edges sit at x ±0.5, y 0.45.
        top.Hole = Pic(topGo, "Hole", 0f, 0.4f).gameObject;
        top.HoleEdgeLeft = Pic(topGo, "HoleEdgeLeft", -0.5f, 0.45f).gameObject;
        top.HoleEdgeRight = Pic(topGo, "HoleEdgeRight", 0.5f, 0.45f).gameObject;
        // The floor is a flat 1 x 0.1 strip at y 0.45; the slopes are 0.3 wide at x ±0.4, tilted
        // +30° on the left and -30° on the right.
        BoxCollider2D floor = Collider(topGo, "Floor", 0f, 0.45f, 1f, 0.1f, 0f);
        top.leftCollider = Collider(topGo, "LeftSlope", -0.4f, 0.4f, 0.3f, 0.1f, 30f);
        top.rightCollider = Collider(topGo, "RightSlope", 0.4f, 0.4f, 0.3f, 0.1f, -30f);
        // Flat versions of the slopes, at the same x but at the floor's height of 0.45, start
        // inactive.
        top.leftColliderWithoutRotation = Collider(topGo, "LeftFlat", -0.4f, 0.45f, 0.3f, 0.1f, 0f);
        top.rightColliderWithoutRotation = Collider(topGo, "RightFlat", 0.4f, 0.45f, 0.3f, 0.1f, 0f);
        top.leftColliderWithoutRotation.gameObject.SetActive(false);
        top.rightColliderWithoutRotation.gameObject.SetActive(false);
        // The colliders list holds only the floor and the two tilted slopes; the flat ones stay
        // outside it.
        top.colliders = new Collider2D[] { floor, top.leftCollider, top.rightCollider };
        map.TopFull = top;
    }

    /// <summary>An inactive block template: a copy is made active once the map has set it up.</summary>
    private static T Template<T>(GameObject parent, string name, string sprite, params Type[] more) where T : BlockController {
        // The sprite renderer and T are added first, and then the extra types in the order given.
        GameObject go = Sub(parent, name, typeof(SpriteRenderer), typeof(T));
        Array.ForEach(more, type => go.AddComponent(type));
        // Filled blocks take the Ground sprite, and empty and top blocks take Dug.
        go.GetComponent<SpriteRenderer>().sprite = Blank(sprite);
        go.SetActive(false);
        return go.GetComponent<T>();
    }

    private static void BuildDog() {
        // The dog starts over the kennel at (6, 1); one object carries the player, behaviour,
        // animator, chest search, shadow and a body circle of radius 0.4.
        GameObject go = At(world, "Dog", new Vector2(KennelX, 1f), typeof(PlayerController), typeof(DogBehaviour), typeof(DogAnimator),
            typeof(ChestsSearcher), typeof(DogShadowController), typeof(CircleCollider2D));
        go.GetComponent<CircleCollider2D>().radius = 0.4f;
        player = go.GetComponent<PlayerController>();
        dog = go.GetComponent<DogBehaviour>();
        dogAnimator = go.GetComponent<DogAnimator>();
        dog.dogAnimator = dogAnimator;
        // Body, an empty child at the dog's origin, holds the four skeletons, the jetpack emitters
        // and their bones.
        GameObject body = Sub(go, "Body");
        player.body = body;

        (string, float)[] baseAnims = {
            ("Idle", 1f), ("IdleOfOf", 1.5f), ("IdleSmell", 1.5f), ("Pi", 3f), ("Pi_idle", 1f), ("Run", 0.5f), ("SlowRun", 0.8f),
            ("Scent", 0.6f), ("Dig", 0.5f), ("DigDown", 0.5f), ("JetPack", 1f), ("Death", 1.5f), ("DeathIdle", 1f)
        };
        // Each name is paired with its length in seconds, so Pi runs 3 s and Run 0.5 s; Spine adds
        // them to a new skeleton child of body named Base.
        dogAnimator.baseAnimations = Spine(body, "Base", baseAnims);
        // Fear, Sleep and Eat are separate skeletons next to Base, each holding only its own
        // animations.
        dogAnimator.fearAnimations = Spine(body, "Fear", ("FearIdle", 1f));
        dogAnimator.sleepAnimations = Spine(body, "Sleep", ("SleepIdle", 2f));
        dogAnimator.eatAnimations = Spine(body, "Eat", ("EatIdle", 1f), ("FoodIsComing", 1f), ("FoodEnd", 1f));
        // The true argument includes inactive children, so all four skeletons get the same slots.
        foreach (SkeletonAnimation skeleton in body.GetComponentsInChildren<SkeletonAnimation>(true)) {
            foreach (string slot in new[] { "Thor_png/lEar", "Thor_png/rEar", "Thor_png/Paw" }) {
                skeleton.AddSlot(slot, slot);
            }
            // The setup pose wears nothing: DogAnimator puts on what the dog wears.
            skeleton.AddSlot("hat", null, "cap");
            skeleton.AddSlot("eyes", null, "glasses");
        }
        // slot and attach both list the two ear slots, in the same order.
        dogAnimator.slot = new[] { "Thor_png/lEar", "Thor_png/rEar" };
        dogAnimator.attach = new[] { "Thor_png/lEar", "Thor_png/rEar" };
        dogAnimator.piTimeOfStartEnd = 1f;
        dogAnimator.piTimeofEndStart = 2f;
        dogAnimator.piTimeOfEndIdle = 1f;
        dogAnimator.chestsSearcher = go.GetComponent<ChestsSearcher>();
        // Two jetpack emitters, with bones 0.3 to the right and 0.3 to the left of the body's
        // centre.
        dogAnimator.jetPackJoyRideRight = JetPack(body, "JetPackRight", 0.3f);
        dogAnimator.jetPackJoyRideLeft = JetPack(body, "JetPackLeft", -0.3f);

        // Zzz hangs off the Sleep skeleton at 0.3 right and 0.6 up, so it is hidden whenever that
        // skeleton's object is inactive.
        GameObject zzz = Sub(dogAnimator.sleepAnimations.gameObject, "Zzz", typeof(SpriteRenderer), typeof(DogSleepAnim));
        zzz.transform.localPosition = new Vector3(0.3f, 0.6f, 0f);
        // Three frames, Zzz0 to Zzz2, drawn by the Zzz object's own renderer.
        zzz.GetComponent<DogSleepAnim>().sprites = Blanks("Zzz", 3);
        zzz.GetComponent<DogSleepAnim>().spriteRenderer = zzz.GetComponent<SpriteRenderer>();

        DogShadowController shadow = go.GetComponent<DogShadowController>();
        // The shadow picture sits 0.45 below the dog's centre, just under the bottom of its
        // 0.4-radius circle.
        shadow._cachedTransform = go.transform;
        shadow.shadowGO = Pic(go, "Shadow", 0f, -0.45f).gameObject;

        // The arrow is a separate world object and not a child of the dog; it follows the dog's
        // transform at 1.5 above it and starts hidden.
        dogArrow = At(world, "DogArrow", new Vector2(KennelX, 2.5f), typeof(SpriteRenderer), typeof(DogArrow)).GetComponent<DogArrow>();
        dogArrow.dog = go.transform;
        dogArrow.offset = new Vector3(0f, 1.5f, 0f);
        dogArrow.gameObject.SetActive(false);
    }

    private static BalloonController JetPack(GameObject body, string name, float x) {
        // Emitter, particle renderer and balloon share one child of body at its origin; emit is
        // set to false, so nothing is emitted until it is switched on.
        GameObject go = Sub(body, name, typeof(ParticleEmitter), typeof(ParticleRenderer), typeof(BalloonController));
        BalloonController balloon = go.GetComponent<BalloonController>();
        balloon.particles = go.GetComponent<ParticleEmitter>();
        balloon.particles.emit = false;
        // The balloon transform is a second child named with Bone appended, for example
        // JetPackRightBone at (0.3, 0.2) or JetPackLeftBone at (-0.3, 0.2).
        balloon.BalloonTransform = Sub(body, name + "Bone").transform;
        balloon.BalloonTransform.localPosition = new Vector3(x, 0.2f, 0f);
        return balloon;
    }

    private static void BuildKennel() {
        // The kennel's MeshRenderer is what the stickers read as KennelRenderer; the kennel has a
        // 2-wide surface trigger.
        GameObject go = At(world, "Kennel", new Vector2(KennelX, 1f), typeof(MeshRenderer), typeof(MultipleTrigger));
        Surface(go, 2f);
        // The spawn point is an empty child at the kennel's origin, so respawning happens at the
        // kennel itself.
        player.spawnPoint = Sub(go, "SpawnPoint").transform;
        kennelTrigger = go.GetComponent<MultipleTrigger>();
        // The buttons canvas is the only object the multiple trigger holds, and it starts hidden.
        GameObject buttons = Sub(go, "KennelButtons", typeof(Canvas));
        buttons.SetActive(false);
        kennelTrigger.objects = new[] { buttons };

        // The respawn button sits 1.2 above the kennel and carries an extra RespButtonBlink clip
        // next to its hide clip.
        respawnButton = Sticker(go, "RespawnButton", 1.2f, Clip("RespButtonBlink", 1f));
        // The method group binds to whatever deathController holds at this moment, so
        // deathController must be set before BuildKennel runs, and replacing it later does not
        // change this listener.
        respawnButton.gameObject.AddComponent<Button>().onClick.AddListener(deathController.InstantRessurect);
        respawnCostText = Sub(respawnButton.gameObject, "Cost", typeof(Text)).GetComponent<Text>();
        // The timer sticker sits higher, 2 above the kennel, and has only the hide clip.
        respawnTimer = Sticker(go, "RespawnTimer", 2f);
        respawnTimeText = Sub(respawnTimer.gameObject, "Time", typeof(Text)).GetComponent<Text>();
    }

    /// <summary>A sticker over the kennel: hidden by its clip played forwards, shown by it played backwards.</summary>
    private static KennelSticker Sticker(GameObject kennel, string name, float y, params AnimationClip[] more) {
        // Canvas, Animation and sticker share one child of the kennel, placed y above it and
        // inactive until shown.
        GameObject go = Sub(kennel, name, typeof(Canvas), typeof(Animation), typeof(KennelSticker));
        go.transform.localPosition = new Vector3(0f, y, 0f);
        go.SetActive(false);
        KennelSticker sticker = go.GetComponent<KennelSticker>();
        sticker.animationName = "KennelStickerHide";
        // The hide clip lasts 0.5 s, with OnStartTrigger at 0 and OnEndTrigger at 0.5; Legacy
        // makes it the default clip.
        sticker.animation = Legacy(go, Clip(sticker.animationName, 0.5f, (0f, "OnStartTrigger"), (0.5f, "OnEndTrigger")));
        // Extra clips are added under their own names, after the hide clip.
        foreach (AnimationClip clip in more) {
            sticker.animation.AddClip(clip, clip.name);
        }
        sticker.canvas = go.GetComponent<Canvas>();
        // Every sticker starts with KennelUp true and reads the mesh renderers of the kennel, the
        // Base skeleton and the Eat skeleton, so BuildDog must already have run.
        sticker.KennelUp = true;
        sticker.KennelRenderer = kennel.GetComponent<MeshRenderer>();
        sticker.DogRenderer = dogAnimator.baseAnimations.GetComponent<MeshRenderer>();
        sticker.DogEatRenderer = dogAnimator.eatAnimations.GetComponent<MeshRenderer>();
        return sticker;
    }

    private static void BuildPortal() {
        // The portal stands on the surface at (44, 1); its Animation, hum AudioSource, beacon and
        // controller share one object.
        GameObject go = At(world, "Portal", new Vector2(PortalX, 1f), typeof(Animation), typeof(AudioSource), typeof(AudioSourceDistanceBeacon),
            typeof(PortalController));
        portal = go.GetComponent<PortalController>();
        portal.animation = Legacy(go, Clip("SetPartOfTeleportAnim", 1f));
        // The not-full and full pictures share the point (0, 0.5); the full one and both full
        // effects start hidden.
        portal.notFullPortalPlace = Pic(go, "NotFullPortal", 0f, 0.5f).gameObject;
        portal.fullPortalSprite = Pic(go, "FullPortal", 0f, 0.5f).gameObject;
        portal.fullPortalSprite.SetActive(false);
        portal.fullPortalEffects = new[] { Sub(go, "FullEffect1", typeof(ParticleSystem)), Sub(go, "FullEffect2", typeof(ParticleSystem)) };
        Array.ForEach(portal.fullPortalEffects, e => e.SetActive(false));
        portal.startParticles1 = Sub(go, "StartParticles1", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        portal.startParticles2 = Sub(go, "StartParticles2", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Neither set of start particles plays on awake.
        portal.startParticles1.playOnAwake = portal.startParticles2.playOnAwake = false;
        // The cloud picture sits 2 above the portal and carries its own PortalCloudBehaviour.
        portal.portalCloudBehaviour = Pic(go, "Cloud", 0f, 2f).gameObject.AddComponent<PortalCloudBehaviour>();
        portal.sticker = Legacy(Sub(go, "Sticker"), Clip("PortalSticker", 0.5f));
        portal.sticker.gameObject.SetActive(false);
        // At sets a world position, so the keeper stands at x 42 even though it is a child of the
        // portal; its skeleton has Idle (2 s) and Happy (1.5 s).
        GameObject man = At(go, "Man", new Vector2(PortalX - 2f, 1f), typeof(OnGroundCharacterController));
        portal.man = man.GetComponent<OnGroundCharacterController>();
        portal.man.anim = Spine(man, "Skeleton", ("Idle", 2f), ("Happy", 1.5f));

        portal.partsPrefabs = new List<ItemBehaviour>();
        // Five part slots: the loop fills PartsOnGround[i] and partsPrefabs[i] at the same index.
        portal.PartsOnGround = new GameObject[5];
        Collection parts = Make<Collection>(go, "PortalParts");
        for (int i = 0; i < portal.PartsOnGround.Length; i++) {
            // Ground pictures at x = -1 + 0.5 i, which gives -1, -0.5, 0, 0.5 and 1, at height 0.5
            // over the portal.
            portal.PartsOnGround[i] = Pic(go, "Part" + i, -1f + 0.5f * i, 0.5f).gameObject;
            PortalPartItem item = CoreWorldItem<PortalPartItem>("PortalPart" + i, 0);
            item.isPortalItem = true;
            // All five part items share one Collection made under the portal.
            item.AchievmentGroup = parts;
            portal.partsPrefabs.Add(item);
        }

        // The trigger sits at the portal's origin and is 3 wide; through Surface its box spans
        // world y 0.65 to 1.65.
        GameObject trigger = Surface(Sub(go, "Trigger", typeof(PortalTrigger)), 3f);
        portalTrigger = trigger.GetComponent<PortalTrigger>();
        portalTrigger.DogBehaviour = dog;
        // The bar floats 1.5 above the portal, and its fill is an Image child.
        GameObject bar = Sub(go, "ProgressBar", typeof(CanvasGroup), typeof(ProgressBarController));
        bar.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        ProgressBarController progress = bar.GetComponent<ProgressBarController>();
        progress.progressBar = bar;
        progress.group = bar.GetComponent<CanvasGroup>();
        progress.progressBarImage = Sub(bar, "Fill", typeof(Image)).GetComponent<Image>();
        progress.waitTime = 1.5f;
        // Hidden by the game's own OnApplicationPause at the start, the bar is shown only by the trigger.
        progress.disableOnStart = false;
        // A fresh UnityEvent calls portal.OnTrigger on the controller made above, and the trigger
        // gets this bar on the next line.
        progress.action = new UnityEngine.Events.UnityEvent();
        progress.action.AddListener(portal.OnTrigger);
        portalTrigger.progressBar = progress;

        AudioSourceDistanceBeacon hum = go.GetComponent<AudioSourceDistanceBeacon>();
        hum.source = go.GetComponent<AudioSource>();
        // The hum is a 3 s clip, looped, with a range of 8 units and a linear curve from 0 to 1.
        hum.source.clip = new AudioClip("PortalHum", 3f);
        hum.source.loop = true;
        hum.maxDistance = 8f;
        hum.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    }

    private static void BuildDailyBonus() {
        // The chest stands on the surface at x 20 with a 1-wide surface trigger.
        GameObject go = At(world, "DailyBonus", new Vector2(20f, 1f), typeof(AudioSource), typeof(Animation), typeof(Animator),
            typeof(DailyBonusController), typeof(DailyBonusTrigger));
        Surface(go, 1f);
        dailyBonus = go.GetComponent<DailyBonusController>();
        dailyBonus.coordinates = new[] { new Vector2(14f, 20f), new Vector2(24f, 32f), new Vector2(34f, 40f) };
        dailyBonus.source = go.GetComponent<AudioSource>();
        // The legacy Animation goes into the field named animator; ChestOpenSingle is its default
        // clip and ChestOpen the second.
        dailyBonus.animator = Legacy(go, Clip("ChestOpenSingle", 1f), Clip("ChestOpen", 1f));
        dailyBonus.particles = Sub(go, "Particles", typeof(PDUnity)).GetComponent<PDUnity>();
        dailyBonus.sr = Pic(go, "Chest", 0f, 0f);
        dailyBonus.srShadow = Pic(go, "Shadow", 0f, -0.4f);
        dailyBonus.spriteOpened = Blank("ChestOpened");
        // Gold by level holds ten values, from 50 up to 600.
        dailyBonus.GoldCountByLevel = new[] { 50, 75, 100, 150, 200, 250, 300, 400, 500, 600 };
        // The trigger's state: the chest opens (Open), then shows its opened sprite (ChangeIcon).
        Animator animator = go.GetComponent<Animator>();
        // Open fires at 0.3 s and ChangeIcon at the clip's end, at 1 s.
        animator.AddClip(Clip("Open", 1f, (0.3f, "Open"), (1f, "ChangeIcon")));
        DailyBonusTrigger trigger = go.GetComponent<DailyBonusTrigger>();
        trigger.controller = dailyBonus;
        trigger.animator = animator;
        // The trigger names the Open clip added above; the button below reads dailyBonus and
        // dailyBonusWindow only when it is clicked.
        trigger.triggerName = "Open";
        // While the bonus can be taken, the chest's button opens the daily bonus window, where it can be taken instead.
        Sub(go, "WindowButton", typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(() => { if (dailyBonus.CanGetBonus()) { dailyBonusWindow.Show(); } });
    }

    private static void BuildSpawners() {
        // BirdSpawner sits at the world origin and has an UnderTitle child at its own origin.
        GameObject birds = At(world, "Birds", new Vector2(0f, 0f), typeof(BirdSpawner));
        BirdSpawner spawner = birds.GetComponent<BirdSpawner>();
        spawner.underTitleTransform = Sub(birds, "UnderTitle").transform;
        // The bird prefab starts at (58, 4).
        GameObject bird = Asset("Bird", typeof(SpriteRenderer), typeof(Animation), typeof(Animator), typeof(BirdController), typeof(GameBird));
        bird.transform.position = new Vector3(58f, 4f, 0f);
        BirdController birdController = bird.GetComponent<BirdController>();
        // Fly lasts 30 s and fires DestroyMe at its end.
        birdController.animation = Legacy(bird, Clip("Fly", 30f, (30f, "DestroyMe")));
        // BirdController and GameBird share the same animator and renderer.
        birdController.BirdAnimator = Animator(bird, 0.5f, "Bird1", "Bird2");
        birdController.spriteRenderer = bird.GetComponent<SpriteRenderer>();
        GameBird gameBird = bird.GetComponent<GameBird>();
        gameBird.yOfsset = 4f;
        gameBird.isBird = true;
        gameBird.SpriteRenderer = birdController.spriteRenderer;
        gameBird.animator = birdController.BirdAnimator;
        spawner.bird = bird;
        // Both entries play Fly; the second one flips it and marks it as under the title.
        spawner.entries = new[] {
            new BirdAnimationEntry { anim = "Fly", animFlip = false },
            new BirdAnimationEntry { anim = "Fly", animFlip = true, isUnderTitle = true }
        };
        spawner.animsBird = new[] { "Bird1", "Bird2" };

        GameObject bowl = Asset("Bowl", typeof(SpriteRenderer), typeof(Animator), typeof(Disabler));
        // The bowl's 1 s clip fires Disable at its end, and the Disabler points at the bowl
        // itself.
        bowl.GetComponent<Animator>().AddClip(Clip("Bowl", 1f, (1f, "Disable")));
        bowl.GetComponent<Disabler>().go = bowl;
        At(world, "Bowls", Vector2.zero, typeof(BowlSpawner)).GetComponent<BowlSpawner>().bowlPrefab = bowl;

        // Dust uses its own DustAnim prefab; stones make a second one, StoneDropDust, with the
        // same builder.
        At(world, "Dust", Vector2.zero, typeof(DustSpawner)).GetComponent<DustSpawner>().Prefab = DustPrefab("DustAnim");
    }

    private static GameObject DustPrefab(string name) {
        GameObject dust = Asset(name, typeof(SpriteRenderer), typeof(Animator), typeof(DelayedDisableBehavior));
        // The 0.5 s disable delay matches the 0.5 s Dust clip.
        dust.GetComponent<Animator>().AddClip(Clip("Dust", 0.5f));
        dust.GetComponent<DelayedDisableBehavior>().time = 0.5f;
        return dust;
    }

    private static void BuildStones() {
        stonesParent = Sub(world, "Stones").transform;
        stoneSprites = Blanks("Stone", 3);
        // Round stones are physics bodies with a circle collider and a distance sound of range 6;
        // square stones have only a box collider.
        GameObject round = Asset("RoundStone", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(AudioDistanceSource),
            typeof(DropStoneBehaviour));
        AudioDistanceSource sound = round.GetComponent<AudioDistanceSource>();
        sound.source = round.GetComponent<AudioSource>();
        sound.maxDistance = 6f;
        roundStonePrefab = round.GetComponent<DropStoneBehaviour>();
        // The round stone gets its own dust prefab, StoneDropDust.
        roundStonePrefab.DropDustAnimation = DustPrefab("StoneDropDust");
        roundStonePrefab.RendererGameObject = Pic(round, "Sprite", 0f, 0f);
        roundStonePrefab.RendererGameObject.sprite = stoneSprites[0];

        GameObject square = Asset("SquareStone", typeof(BoxCollider2D), typeof(SquareStoneBehaviour));
        squareStonePrefab = square.GetComponent<SquareStoneBehaviour>();
        squareStonePrefab.Sprite = Pic(square, "Sprite", 0f, 0f);
        squareStonePrefab.Sprite.sprite = stoneSprites[1];

        // Three fragment pictures, at (-0.2, 0), (0.2, 0.1) and (0, -0.2).
        stonePartsPrefab = Asset("StoneParts", typeof(DropStonePartsBehaviour));
        stonePartsPrefab.GetComponent<DropStonePartsBehaviour>().partSr = new[] {
            Pic(stonePartsPrefab, "Part1", -0.2f, 0f), Pic(stonePartsPrefab, "Part2", 0.2f, 0.1f), Pic(stonePartsPrefab, "Part3", 0f, -0.2f)
        };
        // Stones placed in the scene, taken by a new game: a round one in the ground of row 2, a square one deeper.
        UnityEngine.Object.Instantiate(round, stonesParent).transform.position = new Vector3(5f, -2f, 0f);
        // Both copies go under stonesParent.
        UnityEngine.Object.Instantiate(square, stonesParent).transform.position = new Vector3(12f, -3f, 0f);
    }

    private static EnemyBehaviour Enemy(string name, EnemiesTypes type, bool flying) {
        // One prefab per enemy type: flying decides health (2 or 3), damage (40 or 60) and whether
        // the wings show.
        GameObject go = Asset(name, typeof(MeshRenderer), typeof(AudioSource), typeof(EnemyBehaviour), typeof(EnemyAnimator));
        EnemyBehaviour enemy = go.GetComponent<EnemyBehaviour>();
        EnemyAnimator animator = go.GetComponent<EnemyAnimator>();
        enemy.type = type;
        enemy.flying = flying;
        enemy.health = flying ? 2f : 3f;
        enemy.AttackDamage = flying ? 40f : 60f;
        enemy.animator = animator;
        // Behaviour and animator point at each other.
        animator.behaviour = enemy;
        animator.audioSource = go.GetComponent<AudioSource>();
        animator.fixEyes = true;
        // Both enemy types get the same list, holding the crawling and the flying animations.
        animator.animation = Spine(go, "Skeleton", ("Jump(Slug)", 1f), ("Jump(Slug)Inverse", 1f), ("CrawlingBody", 1f), ("CrawlingHead1", 1f),
            ("CrawlingHead2", 1f), ("Head(1-2)", 0.5f), ("Head(2-1)", 0.5f), ("Dig(Side)", 1.5f), ("Dig(Down)", 1.5f), ("Bite(2-3-1)", 0.8f),
            ("FlyBody", 1f), ("FlyHead1", 1f), ("FlyHead2", 1f), ("FlyHead(1-2)", 0.5f), ("FlyHead(2-1)", 0.5f), ("FlyBite(2-3-1)", 0.8f));
        // The head, horn and dig slots are added under their own names.
        foreach (string slot in new[] { "PNG/Head1", "PNG/HornL", "PNG/HornR", "PNG/Dig_00011" }) {
            animator.animation.AddSlot(slot, slot);
        }
        animator.wings = Pic(go, "Wings", 0f, 0.3f).gameObject;
        // The wings sit 0.3 above the enemy's centre and are active only for the flying type.
        animator.wings.SetActive(flying);
        return enemy;
    }

    private static void BuildBoxes() {
        // One cloud asset is shared as cloudPrefab by every box and chest.
        GameObject cloud = Asset("BoxCloud", typeof(SpriteRenderer));
        // With no name, Cloud sets up the asset itself and leaves it active.
        Cloud(cloud, null);
        // The prefabs pass a null parent, so Box makes them through Asset.
        boxPrefabs = new[] { Box(null, "Box", BoxTypes.Box, cloud), Box(null, "Chest", BoxTypes.Chest, cloud) };
        boxesParent = Sub(world, "Boxes").transform;
        // A placed box at (16, -5) and a chest at (28, -10), both under boxesParent.
        Box(boxesParent.gameObject, "Box", BoxTypes.Box, cloud).transform.position = new Vector3(16f, -5f, 0f);
        BoxBehaviour chest = Box(boxesParent.gameObject, "Chest", BoxTypes.Chest, cloud);
        chest.transform.position = new Vector3(28f, -10f, 0f);
    }

    /// <summary>A box or chest; with no parent it is a prefab.</summary>
    private static BoxBehaviour Box(GameObject parent, string name, BoxTypes type, GameObject cloud) {
        Type[] parts = { typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(BoxBehaviour) };
        // A child made by Sub starts at the parent's origin, and the caller moves it afterwards.
        GameObject go = parent == null ? Asset(name, parts) : Sub(parent, name, parts);
        // Sprite names follow the box name: Box and BoxOpened, or Chest and ChestOpened.
        go.GetComponent<SpriteRenderer>().sprite = Blank(name);
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        BoxBehaviour box = go.GetComponent<BoxBehaviour>();
        box.type = type;
        box.spriteRenderer = go.GetComponent<SpriteRenderer>();
        box.openedSprite = Blank(name + "Opened");
        box.cloudPrefab = cloud;
        // Every box gets a 1.5 x 1.5 trigger child whose BoxTrigger points back at it; chests also
        // get a 3 x 3 frame tutorial trigger.
        Trigger(Sub(go, "Trigger", typeof(BoxTrigger)), 1.5f, 1.5f).GetComponent<BoxTrigger>().ChestBehaviour = box;
        if (type == BoxTypes.Chest) {
            Trigger(Sub(go, "FrameTutorialTrigger", typeof(FrameTutorialTrigger)), 3f, 3f).GetComponent<FrameTutorialTrigger>().type = FrameTutorialTypes.CHEST;
        }
        return box;
    }

    // ---- small builders ----

    /// <summary>A child at the parent's origin.</summary>
    private static GameObject Sub(GameObject parent, string name, params Type[] components) {
        GameObject go = Child(parent, name, components);
        // Reset to local zero after Child returns.
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    private static GameObject At(GameObject parent, string name, Vector2 position, params Type[] components) {
        GameObject go = Child(parent, name, components);
        // position is in world space, so callers pass world coordinates even for children, as with
        // the portal's keeper at x 42.
        go.transform.position = position;
        return go;
    }

    private static GameObject Asset(string name, params Type[] components) {
        // The object is made with new GameObject and handed to EngineHost.Asset; the file copies
        // such objects or stores them as prefabs.
        return EngineHost.Asset(new GameObject(name, components));
    }

    private static SpriteRenderer Pic(GameObject parent, string name, float x, float y) {
        // The sprite is found by the picture's own name, so Pic(go, "Shadow", …) uses
        // Blank("Shadow").
        SpriteRenderer sr = Sub(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sr.transform.localPosition = new Vector3(x, y, 0f);
        sr.sprite = Blank(name);
        return sr;
    }

    private static Sprite[] Blanks(string name, int count) {
        Sprite[] sprites = new Sprite[count];
        // Numbering starts at 0: Blanks("Border", 4) gives Border0 to Border3, and a count of 0
        // gives an empty array.
        for (int i = 0; i < count; i++) {
            sprites[i] = Blank(name + i);
        }
        return sprites;
    }

    private static GameObject Trigger(GameObject go, float width, float height) {
        // Each call adds a new BoxCollider2D; Surface and Box call it once per object.
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
        return go;
    }

    /// <summary>A trigger on the surface, over the dog's body and clear of the holes' colliders below y = 0.5.</summary>
    private static GameObject Surface(GameObject go, float width) {
        // Height 1 with offset 0.15 spans local y -0.35 to 0.65, so for an object at y = 1 the box
        // covers 0.65 to 1.65.
        Trigger(go, width, 1f).GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.15f);
        return go;
    }

    private static BoxCollider2D Collider(GameObject parent, string name, float x, float y, float width, float height, float angle) {
        BoxCollider2D box = Sub(parent, name, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        box.transform.localPosition = new Vector3(x, y, 0f);
        // angle is in degrees about z, for example 30 for the left slope.
        box.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        box.size = new Vector2(width, height);
        return box;
    }

    private static Animation Legacy(GameObject go, params AnimationClip[] clips) {
        // Reuses an Animation already listed on the object, as on the portal, the sticker and the
        // daily bonus chest, or adds one.
        Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        // The first clip becomes the default and must exist: an empty clip list fails here with an
        // index error.
        animation.clip = clips[0];
        foreach (AnimationClip clip in clips) {
            animation.AddClip(clip, clip.name);
        }
        return animation;
    }

    private static SkeletonAnimation Spine(GameObject parent, string name, params (string name, float duration)[] animations) {
        SkeletonAnimation skeleton = Sub(parent, name, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
        // Animations are added in the order given.
        foreach (var animation in animations) {
            skeleton.AddAnimation(animation.name, animation.duration);
        }
        return skeleton;
    }

    /// <summary>A hint cloud (child of parent, or parent itself when name is null) that disables itself after its reverse clip.</summary>
    private static Animator Cloud(GameObject parent, string name) {
        // With a name, the cloud is a picture one unit above parent; without one, it is parent
        // itself, as for the box cloud asset.
        GameObject go = name == null ? parent : Pic(parent, name, 0f, 1f).gameObject;
        // The Disabler's go is the cloud object itself.
        go.AddComponent<Disabler>().go = go;
        Animator animator = go.AddComponent<Animator>();
        animator.AddClip(Clip("CloudAnim", 0.5f));
        animator.AddClip(Clip("CloudAnimReverse", 0.5f, (0.5f, "Disable")));
        // Only a named cloud starts inactive; the unnamed asset stays active.
        if (name != null) {
            go.SetActive(false);
        }
        return animator;
    }
}
