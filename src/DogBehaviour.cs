using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dog's movement and digging on the grid of 1-unit cells (x = column, y = -row; the dog walks
/// on the surface at y = 1). A tap on a filled block beside or below the dog digs it; a tap on an
/// empty cell sends the dog there: it runs along the ground, climbs up dug cells and falls down into
/// holes. Every change of state is raised through OnStateChange.
/// </summary>
public class DogBehaviour : MonoBehaviour {
    public static DogBehaviour instance;

    public DogAnimator dogAnimator;

    public float runSpeed = 2f;
    public float climbSpeed = 1f;
    public float fallSpeed = 5f;
    public float digTime = 1f;
    /// <summary>
    /// Food a climbing tick costs (FoodController takes a quarter of it).
    /// </summary>
    public float climbFood = 0.4f;

    /// <summary>
    /// While set, taps are ignored (tutorials, death).
    /// </summary>
    public bool inputIgnore;

    /// <summary>
    /// The block being dug, or null.
    /// </summary>
    public FilledBlockController _digObject;

    public event Action<MovementState> OnStateChange;

    private MovementState _state = MovementState.FREE;
    private int fallenCells;

    public MovementState state {
        get { return this._state; }
    }

    public DogBehaviour() {
        instance = this;
    }

    private void Awake() {
        instance = this;
    }

    private void Start() {
        // The animator wires its skeletons in its own Start, after this one: the dog starts then.
        this.dogAnimator.OnStart += this.StartAnimation;
    }

    private void StartAnimation() {
        bool asleep = Singleton<SleepController>.Instance != null && Singleton<SleepController>.Instance.IsSleeping;
        bool dead = Singleton<DeathContoller>.Instance != null && !Singleton<DeathContoller>.Instance.IsAlive;
        if (dead) {
            // A dog dead before the restart lies hidden in the kennel, as FinishDie leaves it.
            this.dogAnimator.ShowAnimation(DogAnimations.Death, false);
            Singleton<PlayerController>.Instance.Hide();
        } else if (!asleep) {
            this.dogAnimator.ShowIdle(this.dogAnimator.FlippedNow());
        }
    }

    private void Update() {
        if (!Input.GetMouseButtonDown(0) || !this.CanTakeInput()) {
            return;
        }
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        this.OnTap(new Vector2(Mathf.Round(world.x), Mathf.Round(world.y)));
    }

    private bool CanTakeInput() {
        if (this.inputIgnore || LoadingScreen.IS_LOADING_NOW || Time.timeScale == 0f) {
            return false;
        }
        if (Singleton<DeathContoller>.Instance != null && !Singleton<DeathContoller>.Instance.IsAlive) {
            return false;
        }
        if (IngameTutorial.instance != null && IngameTutorial.instance.BlockDog()) {
            return false;
        }
        return InterfaceController.instance == null || !InterfaceController.instance.IsAnyWindowsOpened();
    }

    /// <summary>
    /// Taps count only while the dog stands free; a tap on its own cell does nothing.
    /// </summary>
    public void OnTap(Vector2 target) {
        if (this.state != MovementState.FREE) {
            return;
        }
        Vector2 cell = this.Cell;
        if (target == cell) {
            return;
        }
        BlockController block = target.y <= 0 ? Singleton<MapController>.Instance.getBC(target) : null;
        FilledBlockController filled = block as FilledBlockController;
        if (filled != null) {
            Vector2 delta = target - cell;
            if (Mathf.Abs(delta.x) + Mathf.Abs(delta.y) == 1f && filled.IsDigable) {
                this.StartDig(filled, ToDirection(delta));
            }
            return;
        }
        if (!this.IsPassable(target)) {
            return;
        }
        List<Vector2> path = this.FindPath(cell, target);
        if (path == null) {
            return;
        }
        // A cell the dog would only climb into to drop back from is no place to go.
        Vector2 previous = path.Count > 1 ? path[path.Count - 2] : cell;
        if (target.y > previous.y && !this.CanStay(target)) {
            return;
        }
        this.StartCoroutine(this.MoveCoroutine(path));
    }

    public bool InAir() {
        return this.state == MovementState.Fall || this.state == MovementState.Climb;
    }

    public float GetClimbFood() {
        return this.climbFood;
    }

    /// <summary>
    /// Stops any walk or dig at once. A dog in the air is put down on the ground below it. On death
    /// the dog takes no more input and the death sequence goes on (DeathContoller.FinishDie).
    /// </summary>
    public void StopDog(DogStopReason reason, bool inAir) {
        this.StopAllCoroutines();
        this._digObject = null;
        if (inAir) {
            Vector2 cell = this.Cell;
            while (!this.IsStandable(cell)) {
                cell += Vector2.down;
            }
            this.transform.position = new Vector3(cell.x, cell.y, this.transform.position.z);
        }
        this.fallenCells = 0;
        this.SetState(MovementState.FREE);
        if (reason == DogStopReason.Death) {
            this.inputIgnore = true;
            this.StartCoroutine(this.DeathCoroutine());
        }
    }

    private IEnumerator DeathCoroutine() {
        // Die marks the dog dead after stopping it; the death sequence follows a frame later.
        yield return null;
        Singleton<DeathContoller>.Instance.FinishDie();
    }

    private Vector2 Cell {
        get { return new Vector2(Mathf.Round(this.transform.position.x), Mathf.Round(this.transform.position.y)); }
    }

    private void SetState(MovementState value) {
        if (this._state == value) {
            return;
        }
        this._state = value;
        if (value == MovementState.Run) {
            IngameTutorial.OnRun();
        }
        if (this.OnStateChange != null) {
            this.OnStateChange(value);
        }
    }

    private static Direction ToDirection(Vector2 delta) {
        if (delta.x > 0) {
            return Direction.Right;
        }
        if (delta.x < 0) {
            return Direction.Left;
        }
        return delta.y > 0 ? Direction.Up : Direction.Down;
    }

    #region dig

    private void StartDig(FilledBlockController block, Direction direction) {
        this._digObject = block;
        this.SetState(MovementState.Dig);
        // The first dig ends "go to the dig place" (and opens the dig pages).
        IngameTutorial.FinishTutorial(IngameTutorialTypes.GO_TO_DIG_PLACE);
        bool flip = direction == Direction.Left || (direction != Direction.Right && this.dogAnimator.FlippedNow());
        this.dogAnimator.ShowAnimation(direction == Direction.Down ? DogAnimations.DigDown : DogAnimations.Dig, flip, true);
        this.StartCoroutine(this.DigCoroutine(direction));
    }

    private IEnumerator DigCoroutine(Direction direction) {
        yield return new WaitForSeconds(this.digTime);
        FilledBlockController block = this._digObject;
        int depth = (int)block.Position.y;
        ItemBehaviour item;
        GameObject emptyBlock;
        List<BlockController> changedBlocks;
        List<BlockController> destroyedBlocks;
        Singleton<MapController>.Instance.DigBlock(ref block, out item, out emptyBlock, out changedBlocks, out destroyedBlocks, direction, false, false, false);
        this._digObject = null;
        if (emptyBlock != null && Singleton<ScareController>.Instance != null && Singleton<ScareController>.Instance.GetScare() < 0.1f) {
            // Digging in fear hurts, more the deeper the dog is.
            Singleton<HealthController>.Instance.AddHealth(-HealthController.GetDamageForFearDig(depth));
        }
        if (!this.IsStandable(this.Cell)) {
            // The block under the dog is gone: it drops into the hole.
            yield return this.StartCoroutine(this.FallCoroutine());
        }
        this.Stand();
    }

    #endregion

    #region movement

    private IEnumerator MoveCoroutine(List<Vector2> path) {
        foreach (Vector2 next in path) {
            yield return this.StartCoroutine(this.StepCoroutine(next));
        }
        if (!this.CanStay(this.Cell)) {
            yield return this.StartCoroutine(this.FallCoroutine());
        }
        this.Stand();
    }

    private IEnumerator FallCoroutine() {
        Vector2 cell = this.Cell;
        while (!this.IsStandable(cell)) {
            cell += Vector2.down;
            yield return this.StartCoroutine(this.StepCoroutine(cell));
        }
    }

    /// <summary>
    /// One cell: sideways is a run, up a climb, down a fall. A fall ends when the dog next stands or
    /// climbs, and then costs health by the cells fallen.
    /// </summary>
    private IEnumerator StepCoroutine(Vector2 next) {
        Vector2 delta = next - this.Cell;
        MovementState stepState = delta.y > 0 ? MovementState.Climb : delta.y < 0 ? MovementState.Fall : MovementState.Run;
        if (stepState != MovementState.Fall) {
            this.Land();
        }
        TopBlockController hole = stepState == MovementState.Fall && this.Cell.y == 1f ? Singleton<MapController>.Instance.getBC(next) as TopBlockController : null;
        if (hole != null) {
            // The hole's floor, that the dog walks over on the surface, lets it through until it has dropped below.
            hole.DisableColliderUntilDrop(this.gameObject);
        }
        bool flip = delta.x != 0 ? delta.x < 0 : this.dogAnimator.FlippedNow();
        if (stepState != this.state) {
            this.SetState(stepState);
            if (stepState == MovementState.Fall) {
                this.dogAnimator.ShowAnimation(DogAnimations.Idle, flip, true);
            } else {
                this.dogAnimator.ShowRun(flip);
            }
        } else if (flip != this.dogAnimator.FlippedNow()) {
            this.dogAnimator.SetFlip(flip);
        }
        float speed = stepState == MovementState.Run ? this.runSpeed : stepState == MovementState.Climb ? this.climbSpeed : this.fallSpeed;
        if (stepState == MovementState.Run && SlowDogController.IsSlowDog()) {
            speed *= 0.5f;
        }
        Vector3 target = new Vector3(next.x, next.y, this.transform.position.z);
        while (this.transform.position != target) {
            this.transform.position = Vector3.MoveTowards(this.transform.position, target, speed * Time.deltaTime);
            yield return null;
        }
        if (stepState == MovementState.Fall) {
            this.fallenCells++;
        }
    }

    private void Stand() {
        this.Land();
        this.SetState(MovementState.FREE);
        this.dogAnimator.ShowIdle(this.dogAnimator.FlippedNow());
    }

    private void Land() {
        int cells = this.fallenCells;
        this.fallenCells = 0;
        if (cells == 0) {
            return;
        }
        int[] damage = Singleton<HealthController>.Instance.FallDamageForCells;
        if (damage != null && damage.Length > 0) {
            Singleton<HealthController>.Instance.AddHealth(-damage[Mathf.Min(cells, damage.Length - 1)]);
        }
    }

    /// <summary>
    /// Dug cells, and the air of the surface above the map's columns.
    /// </summary>
    private bool IsPassable(Vector2 cell) {
        MapController map = Singleton<MapController>.Instance;
        if (cell.y == 1f) {
            return map.getBC(new Vector2(cell.x, 0f)) != null;
        }
        if (cell.y > 1f) {
            return false;
        }
        BlockController block = map.getBC(cell);
        return block != null && block.IsEmpty;
    }

    /// <summary>
    /// The dog stands where the cell below is ground: a filled block or the bottom of the map.
    /// </summary>
    private bool IsStandable(Vector2 cell) {
        BlockController below = Singleton<MapController>.Instance.getBC(cell + Vector2.down);
        return below == null ? cell.y <= 0f : !below.IsEmpty;
    }

    /// <summary>
    /// A walk ends where the dog stands, or on the surface, which it walks over holes.
    /// </summary>
    private bool CanStay(Vector2 cell) {
        return cell.y == 1f || this.IsStandable(cell);
    }

    /// <summary>
    /// Shortest way over passable cells. Where the dog stands, or on the surface, it may go any way.
    /// Where it hangs it keeps falling, unless it got there by climbing: then it may climb on, drop,
    /// or step sideways onto ground.
    /// </summary>
    private List<Vector2> FindPath(Vector2 from, Vector2 to) {
        Vector2[] steps = { Vector2.left, Vector2.right, Vector2.up, Vector2.down };
        Dictionary<(Vector2, bool), (Vector2, bool)> cameFrom = new Dictionary<(Vector2, bool), (Vector2, bool)>();
        Queue<(Vector2, bool)> open = new Queue<(Vector2, bool)>();
        cameFrom[(from, false)] = (from, false);
        open.Enqueue((from, false));
        while (open.Count > 0) {
            (Vector2 cell, bool climbing) = open.Dequeue();
            if (cell == to) {
                List<Vector2> path = new List<Vector2>();
                for ((Vector2, bool) c = (cell, climbing); c.Item1 != from; c = cameFrom[c]) {
                    path.Add(c.Item1);
                }
                path.Reverse();
                return path;
            }
            // On the surface the dog walks over holes; it drops into one only on its way down.
            bool standing = this.CanStay(cell);
            foreach (Vector2 step in steps) {
                Vector2 next = cell + step;
                (Vector2, bool) key = (next, step.y > 0f);
                if (cameFrom.ContainsKey(key) || !this.IsPassable(next)) {
                    continue;
                }
                if (!standing && step != Vector2.down && (!climbing || (step.y == 0f && !this.IsStandable(next)))) {
                    continue;
                }
                cameFrom[key] = (cell, climbing);
                open.Enqueue(key);
            }
        }
        return null;
    }

    #endregion
}
