/*
 * Drives a Spine skeleton for one enemy, with track 0 holding the body clip and track 1 the head,
 * and plays the enemy's sounds through a single AudioSource. AbstractEnemyBehaviour asks for body,
 * head, dig, bite and sleep clips. Some head changes are one-shot transition clips such as
 * Head(1-2); when they finish, StateOnComplete swaps in the matching looping clip. StateOnComplete
 * also reports finished bites back to the behaviour. Mood is kept in two flags: agressive records
 * the latest request, while isAgressive picks the head clips and is only updated outside the Dig
 * state.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

public abstract class AbstractEnemyAnimator : MonoBehaviour
{
    /// <summary>
    /// These names must match the animation names in the Spine skeleton data exactly. Clips marked
    /// (1-2) lead into the clips ending in 2, and clips marked (2-1) lead into those ending in 1.
    /// </summary>
    protected const string ANIM_BITE = "Bite(2-3-1)";
    protected const string ANIM_CRAWLING_BODY = "CrawlingBody";
    protected const string ANIM_CRAWLING_HEAD_AGRESSIVE = "CrawlingHead2";
    protected const string ANIM_CRAWLING_HEAD_PASSIVE = "CrawlingHead1";
    protected const string ANIM_CRAWLING_HEAD_PA = "Head(1-2)";
    protected const string ANIM_CRAWLING_HEAD_AP = "Head(2-1)";
    protected const string ANIM_DIG_SIDE = "Dig(Side)";
    protected const string ANIM_DIG_DOWN = "Dig(Down)";
    protected const string ANIM_FLY_BITE = "FlyBite(2-3-1)";
    protected const string ANIM_FLY_BODY = "FlyBody";
    protected const string ANIM_FLY_HEAD_A = "FlyHead2";
    protected const string ANIM_FLY_HEAD_P = "FlyHead1";
    protected const string ANIM_FLY_HEAD_AP = "FlyHead(2-1)";
    protected const string ANIM_FLY_HEAD_PA = "FlyHead(1-2)";
    protected const string ANIM_JUMP = "Jump(Slug)";
    protected const string ANIM_JUMP_INVERSE = "Jump(Slug)Inverse";


    public AbstractEnemyBehaviour behaviour;
    public SkeletonAnimation animation;
    public GameObject wings;
    public AudioSource audioSource;
    
    /// <summary>
    /// Holds the last value passed to SetFlip and starts false, so a first call to SetFlip(false)
    /// leaves the skeleton untouched.
    /// </summary>
    private bool flipped;
    public bool fixEyes;
    protected bool isAgressive;
    /// <summary>
    /// Keeps the latest mood requested through BecomeAgressive or BecomePassive, even while
    /// digging, so EnableHead can apply it again later.
    /// </summary>
    bool agressive;
    
    /// <summary>
    /// Subscribes the handlers once; a subclass that overrides Start must call base.Start, or none
    /// of the completion logic below runs.
    /// </summary>
    public virtual void Start()
    {
        animation.state.Start += StateOnStart;
        animation.state.End += StateOnEnd;
        animation.state.Complete += StateOnComplete;
    }

    /// <summary>
    /// Runs when a clip starts on any track. Any clip other than Dig(Down) resets the vertical
    /// scale to the absolute horizontal scale, undoing a flip set by PlayDig; for example a scale
    /// of (-0.4, -0.4, 1) becomes (-0.4, 0.4, 1).
    /// </summary>
    void StateOnStart(TrackEntry trackEntry)
    {
        if (!trackEntry.Animation.Name.Equals(ANIM_DIG_DOWN))
        {
            transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.x), transform.localScale.z);
        }
    }

    //Костыль, скрыть лопату - лицо собаки (дыра)
    public void DisableDigAnim()
    {
        animation.skeleton.SetAttachment("PNG/Dig_00011", null);
    }

    /// <summary>
    /// Runs each time a clip on any track finishes, including each pass of a looping clip. The
    /// checks below are independent, so one completion can trigger more than one of them.
    /// </summary>
    protected virtual void StateOnComplete(TrackEntry trackEntry)
    {

        // While following, a finished head loop or transition on track 1 is restarted or replaced
        // by the steady looping head of the same mood; for example a completed Head(2-1) becomes a
        // looping CrawlingHead1.
        if (trackEntry.TrackIndex == 1 && behaviour.state == EnemyState.Follow)
        {
            if (trackEntry.Animation.name == ANIM_CRAWLING_HEAD_PASSIVE ||
                trackEntry.Animation.name == ANIM_CRAWLING_HEAD_AP)
            {
                animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PASSIVE, true);
            }
            if (trackEntry.Animation.name == ANIM_FLY_HEAD_P ||
                trackEntry.Animation.name == ANIM_FLY_HEAD_AP)
            {
                animation.state.SetAnimation(1, ANIM_FLY_HEAD_P, true);
            }
            if (trackEntry.Animation.name == ANIM_CRAWLING_HEAD_AGRESSIVE ||
                trackEntry.Animation.name == ANIM_CRAWLING_HEAD_PA)
            {
                animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_AGRESSIVE, true);
            }
            if (trackEntry.Animation.name == ANIM_FLY_HEAD_PA ||
                trackEntry.Animation.name == ANIM_FLY_HEAD_A)
            {
                animation.state.SetAnimation(1, ANIM_FLY_HEAD_A, true);
            }
        }

        if (trackEntry.TrackIndex == 0)
        {
            // After a dig ends, the head is restored in the mood of isAgressive.
            if (trackEntry.Animation.Name.Equals(ANIM_DIG_DOWN) || trackEntry.Animation.Name.Equals(ANIM_DIG_SIDE))
            {
                if (!isAgressive)
                {
                    // This is where the head returns after PlayDig cleared track 1, and the
                    // behaviour decides at this moment whether the fly or the crawling head is
                    // used.
                    if (behaviour.isFlying())
                        animation.state.SetAnimation(1, ANIM_FLY_HEAD_P, true);
                    else
                        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PASSIVE, true);
                }
                else
                {
                    if (behaviour.isFlying())
                        animation.state.SetAnimation(1, ANIM_FLY_HEAD_A, true);
                    else
                        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_AGRESSIVE, true);
                }
            }
        }

        // When the sleep jump ends, the skeleton's GameObject is hidden; nothing in this class
        // activates it again.
        if (trackEntry.Animation.Name.Equals(ANIM_JUMP_INVERSE))
        {
            animation.gameObject.SetActive(false);
        }

        // A finished bite is the moment damage lands: OnByteDog subtracts AttackDamage through
        // HealthController, then the enemy is forced into GoOut, which also starts the move sound.
        if (trackEntry.Animation.Name.Equals(ANIM_BITE) || trackEntry.Animation.Name.Equals(ANIM_FLY_BITE))
        {
            behaviour.OnByteDog();
            behaviour.SetStateForce(EnemyState.GoOut);
        }

        // Outside Sleep, each finished one-shot head transition is replaced by its looping target
        // through PlayAnimation, which also re-sets the horn attachments when fixEyes is true.
        if (behaviour.state != EnemyState.Sleep)
        {
            if (trackEntry.Animation.Name.Equals(ANIM_CRAWLING_HEAD_PA))
            {
                PlayAnimation(animation, 1, ANIM_CRAWLING_HEAD_AGRESSIVE, true,  false);
            }
            if (trackEntry.Animation.Name.Equals(ANIM_CRAWLING_HEAD_AP))
            {
                PlayAnimation(animation, 1, ANIM_CRAWLING_HEAD_PASSIVE, true,  false);
            }

            if (trackEntry.Animation.Name.Equals(ANIM_FLY_HEAD_AP))
            {
                PlayAnimation(animation, 1, ANIM_FLY_HEAD_P, true,  false);
            }
            if (trackEntry.Animation.Name.Equals(ANIM_FLY_HEAD_PA))
            {
                PlayAnimation(animation, 1, ANIM_FLY_HEAD_A, true,  false);
            }
        }
    }

    void StateOnEnd(TrackEntry trackEntry)
    {
        
    }

    public virtual void PlayWakeUpAnim()
    {

    }

    public void SetFlip(bool flipx)
    {
        if (flipped == flipx)
        {
            return;
        }

        flipped = flipx;

        animation.Skeleton.flipX = flipx;
    }

    /// <summary>
    /// The clip does not loop, so its single completion triggers the deactivation in
    /// StateOnComplete.
    /// </summary>
    public virtual void PlaySleepAnim()
    {
        PlayAnimation(animation, 0, ANIM_JUMP_INVERSE, false,  false);
    }

    /// <summary>
    /// Plays the transition to the passive head once and shows or hides the wings to match flying.
    /// StateOnComplete then switches to the looping passive head, unless the state is Sleep.
    /// </summary>
    public void PlayPassiveHead(bool flying)
    {
        PlayAnimation(animation, 1, flying ? ANIM_FLY_HEAD_AP : ANIM_CRAWLING_HEAD_AP, false, flying);
    }

    public void PlayAgressiveHead(bool flying)
    {
        PlayAnimation(animation, 1, flying ? ANIM_FLY_HEAD_PA : ANIM_CRAWLING_HEAD_PA, false, flying);
    }

    public void PlayByteAnim()
    {
        // Clears the component-level loop flag. The bite goes on track 1 without looping, so its
        // Complete event fires once and triggers damage a single time.
        animation.loop = false;
        PlayAnimation(
            animation, 1, wings != null && wings.activeInHierarchy ? ANIM_FLY_BITE : ANIM_BITE, false, wings.activeInHierarchy);
    }

    public void StartFly()
    {

    }

    public void EndFly()
    {

    }

    /// <summary>
    /// Invoke finds the method by its name string, so renaming OnDelayableWakeUP silently stops the
    /// wake-up. The call runs one second later unless the object is destroyed first.
    /// </summary>
    public void DelayableWakeup()
    {
        Invoke("OnDelayableWakeUP", 1f);
    }

    void OnDelayableWakeUP()
    {
        PlayWakeUpAnim();
    }

    /// <summary>
    /// The parameters animation and wings hide the fields, so this.wings is the wings GameObject;
    /// it is toggled only when its active state differs from the requested one. When fixEyes is
    /// true, the HornL and HornR slots get their attachments set again before every clip change.
    /// </summary>
    protected void PlayAnimation(SkeletonAnimation animator, int index, string animation, bool loop, bool wings)
    {
    if (fixEyes)
    {
        animator.skeleton.SetAttachment("PNG/HornL", "PNG/HornL");
        animator.skeleton.SetAttachment("PNG/HornR", "PNG/HornR");
    }
        animator.state.SetAnimation(index, animation, loop);
        if (wings != this.wings.activeInHierarchy)
        {
            this.wings.SetActive(wings);
        }
    }

    /// <summary>
    /// Starts looping body and head clips together. GetHeadAnim chooses the head, so the current
    /// isAgressive value decides the mood.
    /// </summary>
    public void PlayIdle(bool flying)
    {

        PlayAnimation(animation, 0, flying ? ANIM_FLY_BODY : ANIM_CRAWLING_BODY, true, flying);
        PlayAnimation(animation, 1, GetHeadAnim(flying), true, flying);
    }

    /// <summary>
    /// Example: flying true with isAgressive false gives FlyHead1, and flying false with
    /// isAgressive true gives CrawlingHead2.
    /// </summary>
    string GetHeadAnim(bool flying)
    {
        return flying
            ? (isAgressive ? ANIM_FLY_HEAD_A : ANIM_FLY_HEAD_P)
            : (isAgressive ? ANIM_CRAWLING_HEAD_AGRESSIVE : ANIM_CRAWLING_HEAD_PASSIVE);
    }

    public void PlayIdleBody(bool flying)
    {
        PlayAnimation(animation, 0, flying ? ANIM_FLY_BODY : ANIM_CRAWLING_BODY, true, flying);
    }

    /// <summary>
    /// Freezes both tracks. Each track gets a non-looping crawling clip whose TrackTime is moved to
    /// its Duration, so the skeleton holds that clip's last pose. GetCurrent cannot be empty here
    /// because SetAnimation has just filled the track.
    /// </summary>
    public void StopAllAnimations()
    {
        animation.state.SetAnimation(0, ANIM_CRAWLING_BODY, false);
        animation.state.GetCurrent(0).TrackTime = animation.state.GetCurrent(0).Animation.Duration;
        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PASSIVE, false);
        animation.state.GetCurrent(1).TrackTime = animation.state.GetCurrent(1).Animation.Duration;

    }

    /// <summary>
    /// Works like one half of StopAllAnimations, but the crawling body clip is used for whichever
    /// track is given, including the head track.
    /// </summary>
    public void StopAnimation(int index)
    {
        animation.state.SetAnimation(index, ANIM_CRAWLING_BODY, false);
        animation.state.GetCurrent(index).TrackTime = animation.state.GetCurrent(index).Animation.Duration;
    }

    /// <summary>
    /// Plays the dig once on the body track and removes the head. The vertical scale becomes |x|
    /// times -1 when flipy is set; for example x = 0.3 gives y = -0.3. StateOnStart sets y back to
    /// |x| when any clip other than Dig(Down) starts.
    /// </summary>
    public void PlayDig(bool side, bool flipy = false)
    {
        animation.state.SetAnimation(0, side ? ANIM_DIG_SIDE : ANIM_DIG_DOWN, false);
        transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.x) * (flipy?-1:1), transform.localScale.z);
        DisableHead();
    }

    /// <summary>
    /// Plays the looping move sound. The restart is skipped only when the randomly chosen clip is
    /// the one already playing on an enabled source.
    /// </summary>
    public void PlayAudioMove()
    {
        var clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_MOVE);

        if (audioSource.clip == clip && audioSource.isPlaying && audioSource.enabled)
        {
            return;
        }

        audioSource.clip = clip;
        audioSource.loop = true;
        audioSource.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// This and the next two methods play one-shot clips; each call replaces whatever clip is on
    /// the shared source, including the move loop.
    /// </summary>
    public void PlayAudioAwake()
    {
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_AWAKE);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }

    public void PlayAudioDIG()
    {
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_DIG);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }

    public void PlayAudioATTACK()
    {
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_ATTACK);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// Because the source is also disabled here, the next PlayAudioMove fails its early-return
    /// check and starts playback again.
    /// </summary>
    public void StopSound()
    {
        audioSource.Stop();
        audioSource.enabled = false;
    }

    /// <summary>
    /// During Dig only agressive is recorded, and EnableHead applies it once digging ends.
    /// Otherwise isAgressive is set, and the head is animated only when track 1 currently shows
    /// CrawlingHead1 or Head(2-1).
    /// </summary>
    public void BecomeAgressive()
    {
        agressive = true;
        if (behaviour.state == EnemyState.Dig)
            return;
        isAgressive = true;
        var entry = animation.state.GetCurrent(1);
        
        if (entry == null)
            return;
        
        // Read as: not one of the three crawling heads, or any of the three flying heads. Either
        // way the method stops here, and a flying head keeps its clip with only the mood flag
        // changed.
        if (!(entry.Animation.Name == ANIM_CRAWLING_HEAD_AGRESSIVE ||
            entry.Animation.Name == ANIM_CRAWLING_HEAD_AP || entry.Animation.Name == ANIM_CRAWLING_HEAD_PASSIVE) ||
            entry.Animation.Name == ANIM_FLY_HEAD_A || entry.Animation.Name == ANIM_FLY_HEAD_AP || entry.Animation.Name == ANIM_FLY_HEAD_P)

            return;
        
        if (entry.Animation.Name == ANIM_CRAWLING_HEAD_PA || entry.Animation.Name == ANIM_CRAWLING_HEAD_AGRESSIVE)
            return;

        // Example: with CrawlingHead1 looping, track 1 is cleared, Head(1-2) plays once, and
        // CrawlingHead2 is queued to loop after it, using the new entry's track time as the delay.
        animation.state.ClearTrack(1);
        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PA, false);
        animation.state.AddAnimation(1, ANIM_CRAWLING_HEAD_AGRESSIVE, true, animation.state.GetCurrent(1).trackTime);
    }

    /// <summary>
    /// Mirrors BecomeAgressive. It goes on only when the head shows CrawlingHead2 or Head(1-2),
    /// then plays the transition to passive and queues the passive loop, choosing fly or crawling
    /// clips by isFlying.
    /// </summary>
    public void BecomePassive()
    {
        agressive = false;
        if (behaviour.state == EnemyState.Dig)
            return;
        isAgressive = false;
        var entry = animation.state.GetCurrent(1);
        if (entry==null)
            return;
        if (!(entry.Animation.Name == ANIM_CRAWLING_HEAD_AGRESSIVE ||
            entry.Animation.Name == ANIM_CRAWLING_HEAD_PA || entry.Animation.Name == ANIM_CRAWLING_HEAD_PASSIVE) ||
            entry.Animation.Name == ANIM_FLY_HEAD_A || entry.Animation.Name == ANIM_FLY_HEAD_PA || entry.Animation.Name == ANIM_FLY_HEAD_P)
            return;
        if (entry.Animation.Name == ANIM_CRAWLING_HEAD_AP || entry.Animation.Name == ANIM_CRAWLING_HEAD_PASSIVE)
            return;

        animation.state.ClearTrack(1);
        animation.state.SetAnimation(1, behaviour.isFlying()?ANIM_FLY_HEAD_AP:ANIM_CRAWLING_HEAD_AP, false);
        animation.state.AddAnimation(1,behaviour.isFlying()?ANIM_FLY_HEAD_P:ANIM_CRAWLING_HEAD_PASSIVE, true, animation.state.GetCurrent(1).trackTime);
    }
    public void DisableHead()
    {
        //Костыль, отключить голову, для лапы, иначе лапа будет как-бы зависать в воздухе 
        animation.state.ClearTrack(1);
        // Clearing the track leaves the last pose drawn, so the Head1 slot's attachment is removed
        // as well; afterwards GetCurrent(1) returns null.
        animation.skeleton.FindSlot("PNG/Head1").attachment = null;
    }

    /// <summary>
    /// Applies the mood recorded in agressive again. Right after DisableHead the head track is
    /// empty, so BecomeAgressive or BecomePassive only sets isAgressive and returns; the head clip
    /// itself comes back when the dig completes in StateOnComplete.
    /// </summary>
    public void EnableHead()
    {
        if (agressive)
        {
            BecomeAgressive();
        }
        else
        {
            BecomePassive();
        }
    }
}
