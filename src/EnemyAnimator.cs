using Spine;

/// <summary>
/// The enemies' animator: the wake-up jump out of the ground, and the states that follow the end
/// of the jump and of the jump back in.
/// </summary>
public class EnemyAnimator : AbstractEnemyAnimator {
    public override void PlayWakeUpAnim() {
        this.animation.gameObject.SetActive(true);
        this.PlayAnimation(this.animation, 0, ANIM_JUMP, false, this.behaviour.isFlying());
    }

    protected override void StateOnComplete(TrackEntry trackEntry) {
        base.StateOnComplete(trackEntry);
        if (trackEntry.TrackIndex != 0) {
            return;
        }
        if (trackEntry.Animation.Name == ANIM_JUMP && this.behaviour.state == EnemyState.WakingUp) {
            this.behaviour.SetStateForce(EnemyState.Follow);
            this.PlayIdle(this.behaviour.isFlying());
        } else if (trackEntry.Animation.Name == ANIM_JUMP_INVERSE && this.behaviour.state == EnemyState.GoToSleep) {
            this.behaviour.SetStateForce(EnemyState.Sleep);
        }
    }
}
