/*
 * Plays short HUD feedback animations for enemy, damage, food, HP, energy, scare and bag events.
 * Every Show method checks a single shared Cooldown, which Update counts down. Each method does
 * nothing if the player is dead or the cooldown is still running, and several also skip while the
 * player sleeps. Most stats alternate between two animator slots, while the bag uses a pool that
 * grows as needed. Awake publishes the component through the static instance field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatsController : MonoBehaviour
{
    public static StatsController instance;

    public float DamageCooldownMax;
    public float UniversalStatsCooldownMax;
    public float ScareCooldownMax;

    /// <summary>
    /// Shared by all Show methods, so any animation blocks every other one. For example, damage at
    /// t = 0 sets it to 3, food at t = 2 is ignored, and food at t = 3.1 plays.
    /// </summary>
    private float Cooldown;
    
    public Animator damageAnimFirst;
    public Animator damageAnimSecond;

    public Animator hpAnimFirst;
    public Animator hpAnimSecond;

    public Animator foodAnimFirst;
    public Animator foodAnimSecond;

    public Animator EnergyAnimFirst;
    public Animator EnergyAnimSecond;
    
    public Animator ScareAnimFirst;
    public Animator ScareAnimSecond;

    public Animator EnemyAnimFirst;
    public Animator EnemyAnimSecond;

    public List<Animator> BagAnimlist;

    public GameObject damageAnimRed;


    /// <summary>
    /// Plays a random dog reaction sound. It uses the second animator while the first is active, so
    /// a new animation can start while the previous one is still playing.
    /// </summary>
    public void ShowEnemyStatAnim()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }

        Cooldown = 1;
        
        SoundsController.instance.PlaySoundUI(SoundsController.instance.GetRandomSoundType(new[] {
            AudioTypes.DOG_REACTION_1,
            AudioTypes.DOG_REACTION_2,
            AudioTypes.DOG_REACTION_3,
            AudioTypes.DOG_REACTION_4
        }));

        Animator activeAnimator = EnemyAnimFirst.gameObject.activeInHierarchy ? EnemyAnimSecond : EnemyAnimFirst;
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("universalStatUp");
    }

    /// <summary>
    /// Unlike the enemy, food, scare and bag versions, it is not blocked by sleep. The fear sound
    /// plays only while health is above 0, and the red overlay and vibration fire on every accepted
    /// call.
    /// </summary>
    public void ShowDamageStatAnim()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }
        if (Singleton<HealthController>.Instance._Value > 0)
        {
            SoundsController.instance.PlayDamageFear();
        }
        damageAnimRed.gameObject.SetActive(true);
        VibroController.Vibro();
        
        Cooldown = 3;
        
        var activeAnimator = damageAnimFirst.gameObject.activeInHierarchy ? damageAnimSecond : damageAnimFirst;
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("DamageStatAnim");

    }

    public void ShowFoodAnim(bool showForce = false)
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            return;
        }
        
        Cooldown = 1;
        
        // Slot choice is the reverse of the enemy and damage methods: the first animator is reused
        // while it is active, otherwise the second is used.
        Animator activeAnimator = foodAnimFirst.gameObject.activeInHierarchy ? foodAnimFirst : foodAnimSecond;
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("universalStatUp");

    }
    
    public void ShowHPAnim(bool showForce)
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }
        
        Cooldown = 3;
        
        // Uses the same slot rule as the food animation. Like damage and energy, it is not blocked
        // by sleep.
        Animator activeAnimator = hpAnimFirst.gameObject.activeInHierarchy ? hpAnimFirst : hpAnimSecond;
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("universalStatUp");
    }

    public void ShowEnergyAnim()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }
        
        Cooldown = 3;
        
        Animator activeAnimator = EnergyAnimFirst.gameObject.activeInHierarchy ? EnergyAnimFirst : EnergyAnimSecond;
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("universalStatUp");
    }

    public void ShowScareAnim()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }
        
        Cooldown = 3;
        
        Animator activeAnimator = ScareAnimFirst.gameObject.activeInHierarchy ? ScareAnimFirst : ScareAnimSecond;
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("ScareStatAnim");
    }
	
    private DateTime lastBagTime = DateTime.MinValue;
    public void ShowBag()
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            return;
        }
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            return;
        }
        if (Cooldown > 0)
        {
            return;
        }
        
        Cooldown = 3;

        Animator activeAnimator = GetBagAnimator();
        activeAnimator.gameObject.SetActive(true);
        activeAnimator.Play("ScareStatAnim");
        lastBagTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Returns the first inactive animator in the list. If every animator is busy, it clones the
    /// first entry under the same parent and adds the clone, so the pool keeps growing under load.
    /// The list needs at least one entry.
    /// </summary>
    private Animator GetBagAnimator()
    {
        Animator emptyAnim = BagAnimlist.FirstOrDefault(animator => !animator.gameObject.activeInHierarchy);
        if (emptyAnim != null)
        {
            return emptyAnim;
        }
        emptyAnim = Instantiate(BagAnimlist.FirstOrDefault().gameObject).GetComponent<Animator>();
        emptyAnim.transform.SetParent(BagAnimlist.FirstOrDefault().transform.parent);
        BagAnimlist.Add(emptyAnim);
        return emptyAnim;
    }
    
    #region MONO_BEHAVIOUR

    /// <summary>
    /// Counts down by frame time and clamps at zero: 0.01 left with deltaTime 0.016 gives -0.006,
    /// which becomes 0.
    /// </summary>
    void Update()
    {
        if (Cooldown > 0)
        {
            Cooldown -= Time.deltaTime;
            if (Cooldown < 0)
            {
                Cooldown = 0;
            }
        }
    }

    /// <summary>
    /// Whichever instance runs Awake last becomes the static instance.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
    
    #endregion
}
