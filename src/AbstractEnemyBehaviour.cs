/*
 * Base state machine for an enemy, paired with an AbstractEnemyAnimator that plays its clips and
 * sounds. Update calls the subclass's Follow in the moving states, and SetStateForce changes the
 * state together with its sound. Attack moves into Bite; when the bite clip completes, the
 * animator calls OnByteDog and forces GoOut. Save copies state and position into the data record
 * for DBController, and AddHealth hands the enemy to EnemiesController once health drops to zero
 * or below.
 */
using UnityEngine;
using System;

public abstract class AbstractEnemyBehaviour : MonoBehaviour, Healthable
{
    public AbstractEnemyAnimator animator;
    DBDataEnemy _data;


    public EnemyState state;
    public float health = 1f;
    public float AttackDamage;

    public Transform cachedTransform;

    /// <summary>
    /// Static, so the mask is shared by every enemy and rewritten by each Start.
    /// </summary>
    public static int _mapLayerMask;
    public DBDataEnemy data
    {
        get;
        set;
    }
    /// <summary>
    /// Only a sleeping enemy wakes, and only while DeathContoller.Instance.IsAlive is true. The
    /// state is set directly rather than through SetStateForce, so no awake sound starts here.
    /// </summary>
    public virtual void WakeUp()
    {
        if(!DeathContoller.Instance.IsAlive)
            return;
        if (state != EnemyState.Sleep)
            return;
        animator.PlayWakeUpAnim();
        state = EnemyState.WakingUp;
    }
    public virtual void ShowStats()
    {
        StatsController.instance.ShowEnemyStatAnim();
    }
    public void Start()
    {
      cachedTransform = transform;
        // Sets the bits of the Map and Stones layers; with layers 8 and 9 the mask is 256 + 512 =
        // 768. Adding gives the same result as a bitwise OR as long as the two layers differ.
        _mapLayerMask = (1 << LayerMask.NameToLayer("Map")) + (1 << LayerMask.NameToLayer("Stones"));
    }

        /// <summary>
        /// Sleep and AgressiveFollow return early. States not listed, such as WakingUp, Bite and
        /// GoToSleep, fall through the switch and do nothing.
        /// </summary>
        public virtual void Update()
        {
            switch(state){
            case EnemyState.Sleep:
                return;
                case EnemyState.GoOut:
                case EnemyState.TestGo:
                case EnemyState.Follow:
            case EnemyState.Dig:
                case EnemyState.FollowToCell:
                Follow();
                break;
                case EnemyState.AgressiveFollow:
                return;
            }
        }
 
        public virtual void Save(bool full)
        {

            // When full is false, an enemy that was saved asleep and is still asleep is skipped.
            // data must already be assigned, since it is read first.
            if (!full && (data.state == EnemyState.Sleep && state == EnemyState.Sleep))
                return;
            data.state = state;
            data.PositionX = cachedTransform.position.x;
            data.PositionY = cachedTransform.position.y;
            DBController.Instance.AddObject(data, false);
        }

    public virtual void DigBlock(Vector2 v)
    {
        
    }

    public virtual void Attack()
    {
        // Bite starts only from the two following states, so an enemy that is already biting
        // cannot start a second bite.
        if(state != EnemyState.Follow && state != EnemyState.FollowToCell)
            return;

        SetStateForce(EnemyState.Bite);
        animator.PlayByteAnim();
    }

    public void OnByteDog()
    {
        HealthController.Instance.AddHealth(-AttackDamage);
    }

    void OnBecameVisible()
    {
        FrameTutorialController.Instance.TryShowIngameTutorial(FrameTutorialTypes.ENEMIES);
    }
    
    public abstract void Follow();

    public virtual void SetStateForce(EnemyState state)
    {
        // When leaving Dig, the field is set before EnableHead because the animator ignores mood
        // changes while the behaviour is still in Dig.
        if (this.state == EnemyState.Dig && state != EnemyState.Dig)
        {
            this.state = state;
            animator.EnableHead();
        }

        this.state = state;
        switch (state)
        {
            case EnemyState.Sleep:
                animator.StopSound();
                break;
            case EnemyState.WakingUp:
                animator.PlayAudioAwake();
                break;
            case EnemyState.GoOut:
            case EnemyState.GoToSleep:
            case EnemyState.Follow:
            case EnemyState.TestGo:
            case EnemyState.FollowToCell:
                animator.PlayAudioMove();
                break;
            case EnemyState.Bite:
                animator.PlayAudioATTACK();
                break;
            case EnemyState.Dig:
                animator.PlayAudioDIG();
                break;
            default:
                // Reached for AgressiveFollow and any other unlisted state, after the field has
                // already been changed.
                throw new ArgumentOutOfRangeException("state", state, null);
        }
    }

    /// <summary>
    /// Negative values deal damage. For example, health 1 with AddHealth(-1) reaches 0 and calls
    /// Kill, and every further call while health stays at or below 0 calls Kill again.
    /// </summary>
    public void AddHealth(float value)
    {
        health += value;
        if (health <= 0)
        {
            Kill();
        }
    }

    void Kill()
    {
        EnemiesController.Instance.OnKillEnemy(this);
    }

    public void BecomeAgressive()
    {
        VibroController.Vibro();
        animator.BecomeAgressive();
    }

    public void BecomePassive()
    {
        animator.BecomePassive();
    }

    public abstract bool isFlying();
}
