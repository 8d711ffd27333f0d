using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An underground enemy, crawling or (with flying set) winged. It sleeps until the dog comes near,
/// then follows it cell by cell through dug cells, digging where the way is filled, and bites when
/// close. Near a torch it turns passive and keeps away.
/// </summary>
public class EnemyBehaviour : AbstractEnemyBehaviour {
    public EnemiesTypes type;
    public bool flying;
    public float speed = 1f;
    public float digTime = 1.5f;
    public float wakeDistance = 3f;
    public float attackDistance = 0.9f;
    /// <summary>
    /// Seconds the enemy keeps off after a bite.
    /// </summary>
    public float biteCooldown = 2f;

    private bool moving;
    private Vector3 moveTarget;
    private float goOutTime;
    // Wakes with the passive head: its first step away from a torch turns it aggressive.
    private bool passive = true;

    public override bool isFlying() {
        return this.flying;
    }

    public override void Update() {
        if (this.state == EnemyState.Sleep) {
            if (this.DistanceToDog() <= this.wakeDistance) {
                this.WakeUp();
            }
            return;
        }
        base.Update();
    }

    private float DistanceToDog() {
        return Vector2.Distance(Singleton<PlayerController>.Instance.transform.position, this.transform.position);
    }

    public override void Follow() {
        if (this.state == EnemyState.Dig) {
            return;
        }
        if (this.state == EnemyState.GoOut) {
            this.goOutTime += Time.deltaTime;
            if (this.goOutTime < this.biteCooldown) {
                return;
            }
            this.goOutTime = 0f;
            this.SetStateForce(EnemyState.Follow);
        }
        bool nearLight = Singleton<LightController>.Instance.IsNearEnemyLight(this.transform.position);
        if (nearLight != this.passive) {
            this.passive = nearLight;
            if (nearLight) {
                this.BecomePassive();
            } else {
                this.BecomeAgressive();
            }
        }
        if (this.passive) {
            return;
        }
        if (this.DistanceToDog() <= this.attackDistance) {
            this.moving = false;
            this.Attack();
            return;
        }
        if (!this.moving && !this.ChooseNextCell()) {
            return;
        }
        this.animator.SetFlip(this.moveTarget.x < this.transform.position.x);
        this.transform.position = Vector3.MoveTowards(this.transform.position, this.moveTarget, this.speed * Time.deltaTime);
        if (this.transform.position == this.moveTarget) {
            this.moving = false;
        }
    }

    /// <summary>
    /// Steps towards the dog's cell, sideways first; a filled cell on the way is dug. The enemy
    /// keeps below the surface.
    /// </summary>
    private bool ChooseNextCell() {
        Vector3 dog = Singleton<PlayerController>.Instance.transform.position;
        Vector2 cell = new Vector2(Mathf.Round(this.transform.position.x), Mathf.Round(this.transform.position.y));
        Vector2 dogCell = new Vector2(Mathf.Round(dog.x), Mathf.Min(0f, Mathf.Round(dog.y)));
        List<Vector2> steps = new List<Vector2>();
        if (dogCell.x != cell.x) {
            steps.Add(new Vector2(Mathf.Sign(dogCell.x - cell.x), 0f));
        }
        if (dogCell.y != cell.y) {
            steps.Add(new Vector2(0f, Mathf.Sign(dogCell.y - cell.y)));
        }
        if (steps.Count == 0) {
            this.moveTarget = new Vector3(dog.x, Mathf.Min(0f, dog.y), this.transform.position.z);
            this.moving = true;
            return true;
        }
        foreach (Vector2 step in steps) {
            BlockController block = Singleton<MapController>.Instance.getBC(cell + step);
            if (block != null && block.IsEmpty) {
                this.moveTarget = new Vector3(cell.x + step.x, cell.y + step.y, this.transform.position.z);
                this.moving = true;
                return true;
            }
        }
        foreach (Vector2 step in steps) {
            FilledBlockController filled = Singleton<MapController>.Instance.getBC(cell + step) as FilledBlockController;
            if (filled != null && filled.IsDigable) {
                this.StartCoroutine(this.DigCoroutine(filled, step));
                return false;
            }
        }
        return false;
    }

    private IEnumerator DigCoroutine(FilledBlockController block, Vector2 step) {
        this.SetStateForce(EnemyState.Dig);
        this.animator.SetFlip(step.x < 0);
        this.animator.PlayDig(step.y == 0f, step.y > 0f);
        yield return new WaitForSeconds(this.digTime);
        if (this.state != EnemyState.Dig) {
            yield break;
        }
        Direction direction = step.x > 0 ? Direction.Right : step.x < 0 ? Direction.Left : step.y > 0 ? Direction.Up : Direction.Down;
        ItemBehaviour item;
        GameObject emptyBlock;
        List<BlockController> changedBlocks;
        List<BlockController> destroyedBlocks;
        Singleton<MapController>.Instance.DigBlock(ref block, out item, out emptyBlock, out changedBlocks, out destroyedBlocks, direction, false, false, false);
        this.SetStateForce(EnemyState.Follow);
        this.animator.PlayIdleBody(this.flying);
    }

    /// <summary>
    /// Back into the ground: the jump back in ends in Sleep (EnemyAnimator).
    /// </summary>
    public void GoToSleep() {
        this.StopAllCoroutines();
        this.moving = false;
        if (this.state == EnemyState.Sleep || this.state == EnemyState.GoToSleep) {
            return;
        }
        this.SetStateForce(EnemyState.GoToSleep);
        this.animator.PlaySleepAnim();
    }
}
