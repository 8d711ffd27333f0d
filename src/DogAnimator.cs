/*
 * Drives a dog character's Spine animations through four SkeletonAnimation objects. Only one of
 * them is active at a time, chosen by GetAnimatorForAnimation whenever ShowAnimation plays a
 * DogAnimations value on track 0. Worn items reported by WearController are drawn by setting slot
 * attachments taken from the active skeleton's skin. Those attachments are moved between slots for
 * dig, death, revive and jetpack, and slots a wear lists are hidden. Idle and run coroutines keep
 * choosing nextAnimation, which OnComplete plays when the current entry completes; when nothing is
 * queued, OnComplete or StateOnEnd fires the one-shot OnEndAnim callback. Pi is played in parts
 * that Update cuts by track time, and ShowAnimation calls made before Start are queued on OnStart
 * and replayed once the handlers are wired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

public class DogAnimator : MonoBehaviour
{
    /// <summary>
    /// Only one of these four skeletons is visible at a time: Start deactivates all of them and
    /// ShowAnimation activates the one GetAnimatorForAnimation picks.
    /// </summary>
    public SkeletonAnimation baseAnimations;
    public SkeletonAnimation fearAnimations;
    public SkeletonAnimation sleepAnimations;
    public SkeletonAnimation eatAnimations;

    /// <summary>
    /// Captured from each skeleton by SetSkinsToSkeletons on the first switch; SetAttach and the
    /// ear code look attachments up in the skin that matches currentAnimator.
    /// </summary>
    public Skin baseSkin;
    public Skin fearSkin;
    public Skin sleepSkin;
    public Skin eatSkin;
    private SkeletonAnimation currentAnimator;
    /// <summary>
    /// Last value passed to ShowAnimation; handed to OnEndAnim and checked by Flip and SetFlip to
    /// keep the jetpack effect on the right side.
    /// </summary>
    private DogAnimations currentAnim;
    /// <summary>
    /// One-shot callback: it is set to null after it runs, and each ShowAnimation call clears it
    /// before adding its own callback.
    /// </summary>
    public Action<DogAnimations> OnEndAnim;
    /// <summary>
    /// While true, ShowAnimation still stops the jetpack effects but then returns without changing
    /// the animation.
    /// </summary>
    public bool blocked;
    private string piName = DogAnimations.Pi.ToString();
    private string piIdleName = DogAnimations.Pi_idle.ToString();
    public ChestsSearcher chestsSearcher;
    /// <summary>
    /// Starts at MinValue so the first pee is never held back by the 15-minute gap that OnComplete
    /// and the idle coroutine check.
    /// </summary>
    private DateTime lastPeeAnimationTime = DateTime.MinValue;
    /// <summary>
    /// Track times that split Pi into a start, a looping middle (Pi_idle) and an ending; Update
    /// uses them.
    /// </summary>
    public float piTimeOfStartEnd;
    public float piTimeOfEndIdle;
    public float piTimeofEndStart;
    public bool resetEars;
    private bool firstUpdate;
    public string[] slot;
    public string[] attach;
    /// <summary>
    /// Name of the animation whose End event may fire OnEndAnim; StateOnEnd ignores the end of any
    /// other animation.
    /// </summary>
    private string waitCallbackState = DogAnimations.None.ToString();
    /// <summary>
    /// False until Start has wired the handlers; ShowAnimation queues itself on OnStart until then.
    /// </summary>
    private bool wasStarted;
    /// <summary>
    /// Wears currently drawn on the skeleton, kept free of duplicates by SetWear; the dig, death,
    /// jetpack and revive helpers and ResetWears all walk this list.
    /// </summary>
    private readonly List<WearBehaviour> activeWears = new List<WearBehaviour>();
    /// <summary>
    /// Facing last set by ShowAnimation, Flip or SetFlip; true goes with the right jetpack effect.
    /// </summary>
    private bool flipped;
    /// <summary>
    /// Written by the switch coroutines and read by OnComplete; None means nothing follows and
    /// OnEndAnim may fire.
    /// </summary>
    private DogAnimations _nextAnimation;
    /// <summary>
    /// Original attachment of each slot hidden through a wear's disableIfUsing, keyed by slot name.
    /// Only the first value is stored, so a second wear hiding the same slot cannot replace the
    /// original with null. It is cleared whenever the skeleton changes.
    /// </summary>
    private readonly Dictionary<String, Attachment> disabledSlots = new Dictionary<string, Attachment>();

    public WearSlot crutchSlot;

    /// <summary>
    /// Record whether the previous ShowAnimation played Death or Dig/DigDown, so the wear moves
    /// made for them are undone once on the next call.
    /// </summary>
    private bool preAnimWasDeath;
    private bool preAnimWasDig;

    public BalloonController jetPackJoyRideRight;
    public BalloonController jetPackJoyRideLeft;

    private void Awake()
    {
        // Both jetpack effects start stopped; ShowAnimation plays one only for JetPack.
        jetPackJoyRideRight.Stop();
        jetPackJoyRideLeft.Stop();

        firstUpdate = true;
    }

    private void Update()
    {
        // While resetEars is set, each frame assigns both ear attachments by name and then clears
        // them, so the ears end the frame empty.
        if (resetEars)
        {
            currentAnimator.skeleton.SetAttachment("Thor_png/lEar", "Thor_png/lEar");
            currentAnimator.skeleton.SetAttachment("Thor_png/rEar", "Thor_png/rEar");

            currentAnimator.skeleton.SetAttachment("Thor_png/lEar", null);
            currentAnimator.skeleton.SetAttachment("Thor_png/rEar", null);
        }

        // Pi on the base skeleton is played in three parts. With, say, piTimeOfStartEnd 1,
        // piTimeOfEndIdle 2 and piTimeofEndStart 3: Pi runs to 1 and switches to Pi_idle, which
        // runs to 2 on its own entry; then Pi restarts at 3 and plays only its ending.
        if (currentAnimator == baseAnimations)
        {
            if (currentAnimator.AnimationName == piName)
            {
                float trackTime = currentAnimator.state.GetCurrent(0).TrackTime;
                // The upper bound keeps the ending, which starts at piTimeofEndStart, from being
                // cut back to Pi_idle.
                if (trackTime >= piTimeOfStartEnd &&
                    trackTime < piTimeofEndStart)
                {
                    currentAnimator.AnimationName = piIdleName;
                }
            }

            if (currentAnimator.AnimationName == piIdleName)
            {
                float trackTime = currentAnimator.state.GetCurrent(0).TrackTime;
                if (trackTime >= piTimeOfEndIdle)
                {
                    // Only the ending plays, so the start handler is not run for it again.
                    currentAnimator.state.Start -= StateOnStart;
                    currentAnimator.AnimationName = piName;
                    currentAnimator.state.Start += StateOnStart;
                    // Jumping to piTimeofEndStart skips the start part; when this entry completes,
                    // OnComplete handles the end of Pi.
                    currentAnimator.state.GetCurrent(0).TrackTime = piTimeofEndStart;
                }
            }
        }
    }

    public string GetCurrentAnimation()
    {
        return currentAnimator.AnimationName;
    }

    /// <summary>
    /// Applies each skeleton's initial skin and keeps a reference to it; ShowAnimation calls this
    /// while baseSkin is still null, before the first skeleton switch.
    /// </summary>
    void SetSkinsToSkeletons()
    {
        baseAnimations.skeleton.SetSkin(baseAnimations.initialSkinName);
        fearAnimations.skeleton.SetSkin(fearAnimations.initialSkinName);
        sleepAnimations.skeleton.SetSkin(sleepAnimations.initialSkinName);
        eatAnimations.skeleton.SetSkin(eatAnimations.initialSkinName);
        baseSkin = baseAnimations.skeleton.skin;
        fearSkin = fearAnimations.skeleton.skin;
        sleepSkin = sleepAnimations.skeleton.skin;
        eatSkin = eatAnimations.skeleton.skin;
    }

    /// <summary>
    /// Raised at the end of Start; ShowAnimation adds lambdas here to replay requests made before
    /// Start ran.
    /// </summary>
    public event Action OnStart;

    void Start()
    {
        // Only the base skeleton gets StateOnStart here; the other skeletons get it when
        // ShowAnimation switches to them.
        baseAnimations.state.Start += StateOnStart;


        baseAnimations.state.End += StateOnEnd;
        fearAnimations.state.End += StateOnEnd;
        sleepAnimations.state.End += StateOnEnd;
        eatAnimations.state.End += StateOnEnd;

        baseAnimations.state.Complete += OnComplete;
        fearAnimations.state.Complete += OnComplete;
        sleepAnimations.state.Complete += OnComplete;
        eatAnimations.state.Complete += OnComplete;

        // All skeletons stay hidden until ShowAnimation activates one.
        baseAnimations.gameObject.SetActive(false);
        fearAnimations.gameObject.SetActive(false);
        sleepAnimations.gameObject.SetActive(false);
        eatAnimations.gameObject.SetActive(false);

        wasStarted = true;
        WearController.Instance.OnWearChange += InstanceOnOnWearChange;
        if (currentAnimator != null)
            currentAnimator.Initialize(true);
        // Invoking OnStart runs every queued ShowAnimation request in order, even though the first
        // one sets the field to null, because the delegate list being invoked is already fixed;
        // the last request decides what is shown.
        if (OnStart != null)
            OnStart();
    }

    void LoadWearAndSet()
    {
        // Draws every used wear on the current skeleton through SetWear, which also records each
        // one in activeWears.
        var usedWears = WearController.Instance.GetUsedWears();
        usedWears.ForEach(SetWear);
    }


    /// <summary>
    /// Sets a slot on the current skeleton to the attachment named attach from the matching skin.
    /// If attach is null or no name matches, FirstOrDefault gives null and the slot is emptied; if
    /// the slot is missing or the skin has no attachments for it, nothing changes.
    /// </summary>
    void SetAttach(string slot, string attach)
    {
        var attachments = new List<Attachment>();
        if (currentAnimator == baseAnimations)
            baseSkin.FindAttachmentsForSlot(baseAnimations.skeleton.FindSlotIndex(slot), attachments);
        if (currentAnimator == fearAnimations)
            fearSkin.FindAttachmentsForSlot(fearAnimations.skeleton.FindSlotIndex(slot), attachments);
        if (currentAnimator == sleepAnimations)
            sleepSkin.FindAttachmentsForSlot(sleepAnimations.skeleton.FindSlotIndex(slot), attachments);
        if (currentAnimator == eatAnimations)
            eatSkin.FindAttachmentsForSlot(eatAnimations.skeleton.FindSlotIndex(slot), attachments);

        var targetSlot = currentAnimator.skeleton.FindSlot(slot);
        if (targetSlot == null || !attachments.Any())
            return;
        targetSlot.attachment = attachments.FirstOrDefault(attachment => attachment.Name.Equals(attach));
    }

    /// <summary>
    /// Plays the sound for an animation as it starts. A Pi start also records the time used for the
    /// 15-minute pee gap and, when QuestBushTrigger.triggered is set, adds one to the PEE_ON_TREE
    /// achievement.
    /// </summary>
    private void StateOnStart(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.name.Equals(DogAnimations.IdleOfOf.ToString()))
        {
            SoundsController.instance.PlayIdleOfOf();
        }

        if (trackEntry.Animation.name.Equals(DogAnimations.Pi.ToString()))
        {
            if (QuestBushTrigger.triggered)
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.PEE_ON_TREE, 1f);
            SoundsController.instance.PlayIdlePee();
            lastPeeAnimationTime = DateTime.UtcNow;
        }

        if (trackEntry.animation.Name.Equals(DogAnimations.FearIdle.ToString()))
        {
            SoundsController.instance.PlayFear();
        }
    }

    /// <summary>
    /// Removes the End and Complete handlers from all four skeletons; ShowAnimation and
    /// ReinitCurrentAnimator add them back.
    /// </summary>
    void OnDisable()
    {
        baseAnimations.state.End -= StateOnEnd;
        fearAnimations.state.End -= StateOnEnd;
        sleepAnimations.state.End -= StateOnEnd;
        eatAnimations.state.End -= StateOnEnd;

        baseAnimations.state.Complete -= OnComplete;
        fearAnimations.state.Complete -= OnComplete;
        sleepAnimations.state.Complete -= OnComplete;
        eatAnimations.state.Complete -= OnComplete;
    }

    /// <summary>
    /// These overloads pass no callback; the two-argument one keeps the current facing.
    /// </summary>
    public void ShowAnimation(DogAnimations anim, bool flipX, bool loop)
    {
        ShowAnimation(anim, null, flipX, loop);
    }

    public void ShowAnimation(DogAnimations anim, bool loop)
    {
        ShowAnimation(anim, null, flipped, loop);
    }

    DogAnimations nextAnimation
    {
        get { return _nextAnimation; }
        set { _nextAnimation = value; }
    }

    /// <summary>
    /// Runs each time a track entry completes. Completions of Pi_idle are ignored, because Update
    /// alone decides when that loop ends.
    /// </summary>
    private void OnComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == piIdleName)
            return;
        // After the full Pi, Initialize(true) rebuilds the skeleton and its state, so the handlers
        // and wear are added again and the facing saved beforehand is restored.
        if (trackEntry.animation.name.Equals("Pi"))
        {
            currentAnimator.AnimationName = null;
            currentAnimator.Initialize(true);
            currentAnimator.state.Start += StateOnStart;
            currentAnimator.state.Complete += OnComplete;
            currentAnimator.state.End += StateOnEnd;

            var flipX = flipped;
            // The paw attachment is cleared and set twice, so it ends shown.
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", null);
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", "Thor_png/Paw");
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", null);
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", "Thor_png/Paw");

            currentAnimator.skeleton.flipX = flipX;

            LoadWearAndSet();
        }

        if (nextAnimation != DogAnimations.None)
        {
            // A Pi that has just played is not repeated; the dog goes back to Idle.
            if (currentAnimator.AnimationName == nextAnimation.ToString() && nextAnimation == DogAnimations.Pi)
            {
                currentAnimator.AnimationName = DogAnimations.Idle.ToString();
            }
            else
            {
                if (nextAnimation == DogAnimations.Pi)
                {
                    // Pi is allowed only once 15 minutes have passed since the last one; inside
                    // that gap ShowIdle restarts the idle loop.
                    if (lastPeeAnimationTime.AddMinutes(15) < DateTime.UtcNow)
                    {
                        SoundsController.instance.PlayIdlePee();
                    }
                    else
                    {
                        ShowIdle(flipped);
                    }
                }

                // Clearing the name first means the following assignment never sets the same name
                // again.
                currentAnimator.AnimationName = null;
                currentAnimator.AnimationName = nextAnimation.ToString();
            }
        }
        else
        {
            // With nothing queued, the callback gets the animation last requested, fires once and
            // is dropped.
            if (OnEndAnim != null)
            {
                OnEndAnim(currentAnim);
                OnEndAnim = null;
            }
        }
        if (currentAnimator.AnimationName == DogAnimations.FearIdle.ToString())
        {
            SoundsController.instance.PlayFear();
        }
    }

    /// <summary>
    /// Every second while idling, chooses what OnComplete plays next. Random.Range(0, 32) gives 0
    /// to 31: 0 and 1 pick IdleOfOf and 2 and 3 pick IdleSmell, so each has a 1 in 16 chance. 31
    /// picks Pi, or Idle inside the 15-minute gap, and only when Pi is not already playing. Every
    /// other value picks Idle. A nearby chest overrides all of this with IdleSmell.
    /// </summary>
    private IEnumerator IdleSwitchAnimationsCoroutine()
    {
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (chestsSearcher != null && chestsSearcher.chestIsNear)
            {
                nextAnimation = DogAnimations.IdleSmell;
            }
            else
            {
                if (chestsSearcher == null)
                    Debug.Log("Chest seatcher is null");
                int rnd = UnityEngine.Random.Range(0, 32);
                if (rnd < 2)
                    nextAnimation = DogAnimations.IdleOfOf;
                else if (rnd < 4)
                    nextAnimation = DogAnimations.IdleSmell;
                else if (rnd >= 31 && currentAnimator.AnimationName != DogAnimations.Pi.ToString())
                    nextAnimation = lastPeeAnimationTime.AddMinutes(15) < DateTime.UtcNow
                        ? DogAnimations.Pi
                        : DogAnimations.Idle;
                else
                    nextAnimation = DogAnimations.Idle;
            }
        }
    }

    /// <summary>
    /// Every 0.1 s while running, chooses the next run variant for OnComplete: SlowRun comes before
    /// Scent near a chest, and Run is the default.
    /// </summary>
    private IEnumerator RunSwitchAnimationsCoroutine()
    {
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(.1f);
            if (SlowDogController.IsSlowDog())
            {
                nextAnimation = DogAnimations.SlowRun;
            }
            else if (chestsSearcher != null && chestsSearcher.chestIsNear)
            {
                nextAnimation = DogAnimations.Scent;
            }
            else
            {
                nextAnimation = DogAnimations.Run;
            }
        }
    }

    /// <summary>
    /// A scare below 0.1 while the dog is not in the air shows FearIdle and returns without
    /// starting the idle coroutine. Otherwise Idle or IdleSmell loops. The coroutine is started
    /// after ShowAnimation, because ShowAnimation stops all coroutines.
    /// </summary>
    public void ShowIdle(bool flipped)
    {
        if (ScareController.Instance != null
            && ScareController.Instance.GetScare() < 0.1f
            && DogBehaviour.instance != null && !DogBehaviour.instance.InAir())
        {
            ShowAnimation(DogAnimations.FearIdle, true);
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.FEAR);
            return;
        }

        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.IDLE);
        if (chestsSearcher != null && chestsSearcher.chestIsNear)
        {
            ShowAnimation(DogAnimations.IdleSmell, flipped, true);
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SMELL);
        }
        else
        {
            ShowAnimation(DogAnimations.Idle, flipped, true);
        }

        StartCoroutine(IdleSwitchAnimationsCoroutine());
    }

    /// <summary>
    /// Shows the run variant that matches the current state, then starts the run coroutine after
    /// ShowAnimation has stopped the previous ones.
    /// </summary>
    public void ShowRun(bool flipped)
    {
        if (SlowDogController.IsSlowDog())
        {
            ShowAnimation(DogAnimations.SlowRun, flipped, true);
        }
        else if (chestsSearcher != null && chestsSearcher.chestIsNear)
        {
            ShowAnimation(DogAnimations.Scent, flipped, true);
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SMELL);
        }
        else
        {
            ShowAnimation(DogAnimations.Run, flipped, true);
        }

        StartCoroutine(RunSwitchAnimationsCoroutine());
    }

    /// <summary>
    /// EatIdle, FoodIsComing and FoodEnd use the eat skeleton, FearIdle uses the fear one and
    /// SleepIdle the sleep one; everything else uses the base skeleton.
    /// </summary>
    SkeletonAnimation GetAnimatorForAnimation(DogAnimations anim)
    {
        if (anim == DogAnimations.EatIdle || anim == DogAnimations.FoodIsComing || anim == DogAnimations.FoodEnd)
            return eatAnimations;
        if (anim == DogAnimations.FearIdle)
            return fearAnimations;
        if (anim == DogAnimations.SleepIdle)
            return sleepAnimations;
        return baseAnimations;
    }

    /// <summary>
    /// Redraws the wear, then gives each ear slot the first attachment the current skin has for it.
    /// If any used wear has disableEars, both ears are emptied instead. Dig, DigDown, EatIdle and
    /// FoodEnd return at once, so their ear state stays as it is.
    /// </summary>
    public void FixEars(
        DogAnimations anim = DogAnimations.Idle
    )
    {
        if (anim == DogAnimations.Dig || anim == DogAnimations.DigDown ||
            anim == DogAnimations.EatIdle || anim == DogAnimations.FoodEnd)
            return;
        LoadWearAndSet();
        var wearDisabledEars = WearController.Instance.GetUsedWears()
            .FirstOrDefault(behaviour => behaviour.disableEars);
        if (wearDisabledEars == null)
        {
            var rearSlot = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            var learSlot = currentAnimator.skeleton.FindSlot("Thor_png/lEar");
            var rearList = new List<Attachment>();
            var learList = new List<Attachment>();

            // Both ear slots must exist; their names, from ToString, are looked up in the skin of
            // whichever skeleton is current.
            if (rearSlot != null && learSlot != null)
            {
                if (currentAnimator == baseAnimations)
                {
                    baseSkin.FindAttachmentsForSlot(
                        baseAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    baseSkin.FindAttachmentsForSlot(
                        baseAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                if (currentAnimator == fearAnimations)
                {
                    fearSkin.FindAttachmentsForSlot(
                        fearAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    fearSkin.FindAttachmentsForSlot(
                        fearAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                if (currentAnimator == sleepAnimations)
                {
                    sleepSkin.FindAttachmentsForSlot(
                        sleepAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    sleepSkin.FindAttachmentsForSlot(
                        sleepAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                if (currentAnimator == eatAnimations)
                {
                    eatSkin.FindAttachmentsForSlot(
                        eatAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    eatSkin.FindAttachmentsForSlot(
                        eatAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                rearSlot.attachment = rearList.FirstOrDefault();
                learSlot.attachment = learList.FirstOrDefault();
            }
        }
        else
        {
            var rearSlot = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            var learSlot = currentAnimator.skeleton.FindSlot("Thor_png/lEar");
            if (rearSlot != null)
                rearSlot.attachment = null;
            if (learSlot != null)
                learSlot.attachment = null;
        }
    }

    /// <summary>
    /// Plays anim on track 0 and calls callback when that animation ends. Jetpack effects stop
    /// first, even when the call is blocked.
    /// </summary>
    public void ShowAnimation(DogAnimations anim, Action<DogAnimations> callback, bool flipX, bool loop)
    {
        if (!anim.Equals(DogAnimations.JetPack))
        {
            jetPackJoyRideRight.Stop();
            jetPackJoyRideLeft.Stop();
        }

        if (blocked)
            return;
        if (!wasStarted)
        {
            OnStart += () =>
            {
                ShowAnimation(anim, callback, flipX, loop);
                OnStart = null;
            };
            return;
        }

        // Empty when nothing has played yet; compared below to decide which wear moves to undo and
        // whether to refit the ears.
        var prevAnim = currentAnimator == null ? String.Empty : currentAnimator.AnimationName;
        var newAnimator = GetAnimatorForAnimation(anim);
        // Stopping the coroutines and clearing nextAnimation and OnEndAnim means a new call
        // replaces any pending follow-up and callback.
        StopAllCoroutines();
        nextAnimation = DogAnimations.None;
        OnEndAnim = null;
        currentAnim = anim;
        if (anim.Equals(DogAnimations.JetPack))
            (flipX ? jetPackJoyRideRight : jetPackJoyRideLeft).Play();
        SkeletonAnimation prevAnimator = currentAnimator;
        // On a skeleton switch, the old skeleton is hidden and the new one is initialized, wired
        // and given the old facing. Wear is then redrawn, since attachments are set per skeleton.
        if (currentAnimator != newAnimator)
        {
            if (currentAnimator != null)
                currentAnimator.gameObject.SetActive(false);
            if (baseSkin == null)
                SetSkinsToSkeletons();
            currentAnimator = newAnimator;
            newAnimator.gameObject.SetActive(true);
            newAnimator.Initialize(true);
            newAnimator.state.Start += StateOnStart;
            newAnimator.state.End += StateOnEnd;
            newAnimator.state.Complete += OnComplete;
            if (prevAnimator != null)
                newAnimator.skeleton.flipX = prevAnimator.Skeleton.flipX;
            disabledSlots.Clear();

            // The fear skeleton starts with these accessory slots empty; LoadWearAndSet below then
            // draws the used wears again.
            if (currentAnimator == fearAnimations)
            {
                currentAnimator.skeleton.SetAttachment("GlassesLeft", null);
                currentAnimator.skeleton.SetAttachment("HatTop2", null);
                currentAnimator.skeleton.SetAttachment("MustacheLeft", null);
                currentAnimator.skeleton.SetAttachment("NoseAtributeLeft", null);
                currentAnimator.skeleton.SetAttachment("HatBack2", null);
                currentAnimator.skeleton.SetAttachment("Glasses", null);
                currentAnimator.skeleton.SetAttachment("HatTop", null);
                currentAnimator.skeleton.SetAttachment("Mustache", null);
                currentAnimator.skeleton.SetAttachment("NoseAtribute", null);
                currentAnimator.skeleton.SetAttachment("HatBack", null);
            }

            LoadWearAndSet();
        }

        // Leaving Dig or DigDown puts back the wears hidden for digging.
        if (preAnimWasDig && anim != DogAnimations.Dig && anim != DogAnimations.DigDown)
        {
            CheckStopDigCrutch();
            preAnimWasDig = false;
        }

        if (DogAnimations.JetPack.ToString().Equals(prevAnim) && anim != DogAnimations.JetPack)
        {
            CheckJetOutCrutch();
        }

        if (anim == DogAnimations.JetPack)
        {
            CheckJetCrutch();
        }

        // Any call after Death applies the revive placements, whatever the new animation is.
        if (preAnimWasDeath)
        {
            CheckReviveCrutch();
        }

        if (anim == DogAnimations.Death)
        {
            CheckDeathCrutch();
            preAnimWasDeath = true;
        }
        else
            preAnimWasDeath = false;

        // The preAnimWasDig check makes a move from Dig to DigDown hide the wears only once.
        if (anim == DogAnimations.Dig || anim == DogAnimations.DigDown)
        {
            if (!preAnimWasDig)
            {
                preAnimWasDig = true;
                CheckDigCrutch();
            }
        }

        // Removing before adding keeps exactly one subscription however often this runs.
        newAnimator.state.End -= StateOnEnd;
        newAnimator.state.End += StateOnEnd;
        newAnimator.state.Complete -= OnComplete;
        newAnimator.state.Complete += OnComplete;

        if (newAnimator == baseAnimations)
        {
            baseAnimations.state.Start -= StateOnStart;
            baseAnimations.state.Start += StateOnStart;
        }

        flipped = flipX;
        newAnimator.skeleton.FlipX = flipX;
        newAnimator.state.SetAnimation(0, anim.ToString(), loop);
        // Advancing one frame applies the new pose at once after a skeleton switch; food
        // animations get a second advance below.
        if (anim == DogAnimations.FoodEnd || anim == DogAnimations.FoodIsComing || prevAnimator != newAnimator)
            newAnimator.Update(Time.deltaTime);

        if (anim == DogAnimations.Idle)
        {
            newAnimator.skeleton.SetAttachment("Thor_png/Paw", null);
            newAnimator.skeleton.SetAttachment("Thor_png/Paw", "Thor_png/Paw");
        }

        if (anim == DogAnimations.FoodEnd || anim == DogAnimations.FoodIsComing)
            newAnimator.Update(Time.deltaTime);
        // This comes after the OnEndAnim = null above, so only this call's callback is pending.
        OnEndAnim += callback;
        waitCallbackState = anim.ToString();
        // The ears are refit after digging, death or FoodIsComing, and after any skeleton switch
        // except one into FoodIsComing.
        if (DogAnimations.Dig.ToString().Equals(prevAnim) ||
            DogAnimations.DigDown.ToString().Equals(prevAnim) ||
            DogAnimations.Death.ToString().Equals(prevAnim) ||
            DogAnimations.DeathIdle.ToString().Equals(prevAnim) ||
            DogAnimations.FoodIsComing.ToString().Equals(prevAnim) ||
            currentAnimator != prevAnimator && anim != DogAnimations.FoodIsComing
        )
            FixEars(anim);
        // Applied again because FixEars redraws the wear in its usual slots.
        if (anim == DogAnimations.JetPack)
            CheckJetCrutch();
    }

    private void StateOnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
    }

    /// <summary>
    /// Fires only for the end of the animation ShowAnimation last started, so the ends of other
    /// animations are ignored.
    /// </summary>
    private void StateOnEnd(TrackEntry trackEntry)
    {
        if (!trackEntry.Animation.Name.Equals(waitCallbackState))
            return;
        if (OnEndAnim != null)
        {
            OnEndAnim.Invoke(currentAnim);
            OnEndAnim = null;
        }
    }

    /// <summary>
    /// Toggles the facing; during JetPack it swaps the effect, playing the right one when flipped
    /// and the left one otherwise.
    /// </summary>
    public void Flip()
    {
        flipped = !flipped;
        currentAnimator.skeleton.flipX = flipped;

        if (currentAnim == DogAnimations.JetPack)
        {
            var effectToStop = !flipped ? jetPackJoyRideRight : jetPackJoyRideLeft;
            effectToStop.Stop();
            var effectToPlay = flipped ? jetPackJoyRideRight : jetPackJoyRideLeft;
            effectToPlay.Play();
        }
    }

    public bool FlippedNow()
    {
        return flipped;
    }

    /// <summary>
    /// Same as Flip, but sets the facing to b instead of toggling it.
    /// </summary>
    public void SetFlip(bool b)
    {
        flipped = b;
        currentAnimator.skeleton.flipX = b;

        if (currentAnim == DogAnimations.JetPack)
        {
            var effectToStop = !flipped ? jetPackJoyRideRight : jetPackJoyRideLeft;
            effectToStop.Stop();
            var effectToPlay = flipped ? jetPackJoyRideRight : jetPackJoyRideLeft;
            effectToPlay.Play();
        }
    }

    /// <summary>
    /// Handles a wear changing state. A wear leaving Used is dropped from its slot or set to
    /// defaultSlotAttach, and the slots it hid come back. A wear entering Used is drawn by SetWear.
    /// The ears are then recomputed in the same way as in FixEars.
    /// </summary>
    private void InstanceOnOnWearChange(string guid, WearState oldState, WearState newState)
    {
        var behaviour = WearController.Instance.GetWearBehaviour(guid);
        if ((oldState == WearState.Used) && (newState != WearState.Used))
        {
            if (activeWears.Contains(behaviour))
                activeWears.Remove(behaviour);
            // With a default attachment, the back slot is left as it is; without one, the main
            // slot is emptied, and the back slot too when the wear has a back sprite.
            if (!String.IsNullOrEmpty(behaviour.defaultSlotAttach))
            {
                SetAttach(GetSlot(behaviour), behaviour.defaultSlotAttach);
            }
            else
            {
                SetAttach(GetSlot(behaviour), null);
                if (behaviour.haveBackSprite)
                    SetAttach(behaviour.slot.backSlot, null);
            }

            foreach (var s in behaviour.disableIfUsing)
            {
                // A slot that another worn item still hides stays hidden and keeps its original.
                if (activeWears.Any(wear => wear.disableIfUsing.Contains(s)))
                    continue;
                var slot = currentAnimator.skeleton.FindSlot(s);
                // This assumes each slot in disableIfUsing was hidden by SetWear on this skeleton.
                // A slot that is missing throws.
                slot.attachment = disabledSlots[slot.ToString()];
                disabledSlots.Remove(slot.ToString());
            }
        }

        if ((oldState != WearState.Used) && (newState == WearState.Used))
        {
            SetWear(behaviour);
        }

        var wearDisabledEars = WearController.Instance.GetUsedWears()
            .FirstOrDefault(wear => wear.disableEars);
        if (wearDisabledEars == null)
        {
            var rearSlot = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            var learSlot = currentAnimator.skeleton.FindSlot("Thor_png/lEar");
            var rearList = new List<Attachment>();
            var learList = new List<Attachment>();
            if (rearSlot != null && learSlot != null)
            {
                if (currentAnimator == baseAnimations)
                {
                    baseSkin.FindAttachmentsForSlot(
                        baseAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    baseSkin.FindAttachmentsForSlot(
                        baseAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                if (currentAnimator == fearAnimations)
                {
                    fearSkin.FindAttachmentsForSlot(
                        fearAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    fearSkin.FindAttachmentsForSlot(
                        fearAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                if (currentAnimator == sleepAnimations)
                {
                    sleepSkin.FindAttachmentsForSlot(
                        sleepAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    sleepSkin.FindAttachmentsForSlot(
                        sleepAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                if (currentAnimator == eatAnimations)
                {
                    eatSkin.FindAttachmentsForSlot(
                        eatAnimations.skeleton.FindSlotIndex(rearSlot.ToString()),
                        rearList
                    );
                    eatSkin.FindAttachmentsForSlot(
                        eatAnimations.skeleton.FindSlotIndex(learSlot.ToString()),
                        learList
                    );
                }

                rearSlot.attachment = rearList.FirstOrDefault();
                learSlot.attachment = learList.FirstOrDefault();
            }
        }
        else
        {
            var rearSlot = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            var learSlot = currentAnimator.skeleton.FindSlot("Thor_png/lEar");
            if (rearSlot != null)
                rearSlot.attachment = null;
            if (learSlot != null)
                learSlot.attachment = null;
        }
    }

    /// <summary>
    /// overrideSlot selects overridedSlot in place of the name from the wear's slot.
    /// </summary>
    string GetSlot(WearBehaviour wear)
    {
        return wear.overrideSlot ? wear.overridedSlot : wear.slot.slot;
    }

    /// <summary>
    /// Draws a wear on the current skeleton. The back slot shows backAttach, or is emptied when the
    /// wear has no back sprite.
    /// </summary>
    void SetWear(WearBehaviour wear)
    {
        if (!activeWears.Contains(wear))
            activeWears.Add(wear);
        SetAttach(GetSlot(wear), wear.attach);


        if (wear.haveBackSprite)
            SetAttach(wear.slot.backSlot, wear.backAttach);
        else if (!String.IsNullOrEmpty(wear.slot.backSlot))
            SetAttach(wear.slot.backSlot, null);


        // Slots missing on this skeleton are skipped.
        foreach (var slotName in wear.disableIfUsing)
        {
            var slot = currentAnimator.skeleton.FindSlot(slotName);
            if (slot == null)
                continue;
            if (!disabledSlots.ContainsKey(slot.ToString()))
                disabledSlots.Add(slot.ToString(), slot.attachment);
            slot.attachment = null;
        }
    }

    /// <summary>
    /// Redraws only the main attachment, not the back sprite or hidden slots.
    /// </summary>
    void ReSetWear(WearBehaviour wear)
    {
        SetAttach(GetSlot(wear), wear.attach);
    }

    public void ResetWears()
    {
        activeWears.ForEach(ReSetWear);
    }

    /// <summary>
    /// On death, moves each enableOnDeath wear from its usual slot to deathAttachSlot;
    /// CheckReviveCrutch empties that slot again.
    /// </summary>
    public void CheckDeathCrutch()
    {
        var deathWears = activeWears.Where(behaviour => behaviour.enableOnDeath);
        foreach (var wear in deathWears)
        {
            SetAttach(GetSlot(wear), null);
            SetAttach(wear.deathAttachSlot, wear.attach);
        }
    }

    /// <summary>
    /// Moves each enableOnJetpack wear to jetAttachSlot; CheckJetOutCrutch moves it back.
    /// </summary>
    public void CheckJetCrutch()
    {
        var jetWears = activeWears.Where(behaviour => behaviour.enableOnJetpack);
        foreach (var wear in jetWears)
        {
            SetAttach(GetSlot(wear), null);
            SetAttach(wear.jetAttachSlot, wear.attach);
        }
    }

    public void CheckJetOutCrutch()
    {
        var jetWears = activeWears.Where(behaviour => behaviour.enableOnJetpack);
        foreach (var wear in jetWears)
        {
            SetAttach(GetSlot(wear), wear.attach);
            SetAttach(wear.jetAttachSlot, null);
        }
    }

    /// <summary>
    /// Moves each enableOnRevive wear into reviveSlot, emptying its usual slot and, for death
    /// wears, deathAttachSlot.
    /// </summary>
    public void CheckReviveCrutch()
    {
        var wears = activeWears.Where(behaviour => behaviour.enableOnRevive);
        foreach (var wear in wears)
        {
            SetAttach(GetSlot(wear), null);
            if (wear.enableOnDeath)
                SetAttach(wear.deathAttachSlot, null);
            SetAttach(wear.reviveSlot, wear.attach);
        }
    }

    /// <summary>
    /// Hides the disableOnDig wears, their back sprites and both ears; CheckStopDigCrutch restores
    /// the wears, and FixEars restores the ears.
    /// </summary>
    void CheckDigCrutch()
    {
        var wears = activeWears.Where(behaviour => behaviour.disableOnDig);
        foreach (var wear in wears)
        {
            SetAttach(GetSlot(wear), null);
            if (wear.haveBackSprite)
                SetAttach(wear.slot.backSlot, null);
        }

        SetAttach("Thor_png/lEar", null);
        SetAttach("Thor_png/rEar", null);
    }

    void CheckStopDigCrutch()
    {
        var wears = activeWears.Where(behaviour => behaviour.disableOnDig);
        foreach (var wear in wears)
        {
            SetAttach(GetSlot(wear), wear.attach);
            if (wear.haveBackSprite)
                SetAttach(wear.slot.backSlot, wear.backAttach);
        }
    }

    /// <summary>
    /// Rebuilds the current skeleton's state and adds the Complete and End handlers again.
    /// </summary>
    public void ReinitCurrentAnimator()
    {
        if (currentAnimator != null)
            currentAnimator.Initialize(true);
        currentAnimator.state.Complete += OnComplete;
        currentAnimator.state.End += StateOnEnd;
    }
}
