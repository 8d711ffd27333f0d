using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the live stones: takes those placed in the scene on a new game, else loads them from
/// their DBDataStone records; creates new ones, saves and breaks them, and spawns the debris of a
/// broken round stone.
/// </summary>
public class StonesController : Singleton<StonesController> {
    public DropStoneBehaviour roundStonePrefab;
    public SquareStoneBehaviour squareStonePrefab;
    public GameObject stonePartsPrefab;
    public Sprite[] stoneSprites = new Sprite[0];
    public Transform stonesParent;

    private readonly List<DropStoneBehaviour> roundStones = new List<DropStoneBehaviour>();
    private readonly List<SquareStoneBehaviour> squareStones = new List<SquareStoneBehaviour>();

    void Start() {
        DropStoneBehaviour[] placedRound = this.stonesParent.GetComponentsInChildren<DropStoneBehaviour>();
        SquareStoneBehaviour[] placedSquare = this.stonesParent.GetComponentsInChildren<SquareStoneBehaviour>();
        // A new game (no parameter 2100 yet) takes the stones placed in the scene; the first full save stores them.
        if (Singleton<DBController>.Instance.GetParamData(2100) == null) {
            foreach (DropStoneBehaviour stone in placedRound) {
                stone.data = new DBDataStone();
                stone.SetToUndropState();
                this.roundStones.Add(stone);
            }
            foreach (SquareStoneBehaviour stone in placedSquare) {
                stone.data = new DBDataStone();
                this.squareStones.Add(stone);
            }
            return;
        }
        foreach (MonoBehaviour stone in placedRound.Cast<MonoBehaviour>().Concat(placedSquare)) {
            // off at once, so that it meets no loaded stone before the end of the frame
            stone.gameObject.SetActive(false);
            Destroy(stone.gameObject);
        }
        foreach (DBDataStone data in Singleton<DBController>.Instance.GetObjects<DBDataStone>().ToList()) {
            Sprite sprite = SpriteSearcher.SearchIn(data.Sprite, new[] { this.stoneSprites.ToList() });
            if (!data.Circle) {
                this.CreateSquareStone(new Vector2(data.PositionX, -data.PositionY), sprite, data.IsAdmin, data);
            } else if (data.PositionY >= 0f) {
                // an undropped stone keeps its Y negated, a dropped one as it is
                this.CreateRoundStone(new Vector2(data.PositionX, -data.PositionY), sprite, data);
            } else {
                this.CreateRoundStone(new Vector2(data.PositionX, data.PositionY), sprite, data).SetToDropState();
            }
        }
    }

    public DropStoneBehaviour CreateRoundStone(Vector2 position, Sprite sprite, DBDataStone data = null) {
        DropStoneBehaviour stone = Instantiate<GameObject>(this.roundStonePrefab.gameObject, this.stonesParent).GetComponent<DropStoneBehaviour>();
        stone.transform.position = position;
        stone.gameObject.SetActive(true);
        stone.data = data ?? new DBDataStone();
        if (sprite != null) {
            stone.RendererGameObject.sprite = sprite;
        }
        stone.SetToUndropState();
        this.roundStones.Add(stone);
        return stone;
    }

    public SquareStoneBehaviour CreateSquareStone(Vector2 position, Sprite sprite, bool isAdmin, DBDataStone data = null) {
        SquareStoneBehaviour stone = Instantiate<GameObject>(this.squareStonePrefab.gameObject, this.stonesParent).GetComponent<SquareStoneBehaviour>();
        stone.transform.position = position;
        stone.gameObject.SetActive(true);
        stone.data = data ?? new DBDataStone();
        stone.isAdmin = isAdmin;
        if (sprite != null) {
            stone.Sprite.sprite = sprite;
        }
        this.squareStones.Add(stone);
        return stone;
    }

    /// <summary>
    /// The undropped round stone lying in the cell of position, or null.
    /// </summary>
    public DropStoneBehaviour GetRoundStoneAt(Vector2 position) {
        return this.roundStones.FirstOrDefault(stone => stone != null
            && Mathf.RoundToInt(stone.transform.position.x) == Mathf.RoundToInt(position.x)
            && Mathf.RoundToInt(stone.transform.position.y) == Mathf.RoundToInt(position.y));
    }

    public void RemoveRoundStone(DropStoneBehaviour stone) {
        this.roundStones.Remove(stone);
    }

    public void RemoveSquareStone(SquareStoneBehaviour stone) {
        this.squareStones.Remove(stone);
    }

    public void CreateStoneParts(Vector3 position) {
        if (this.stonePartsPrefab == null) {
            return;
        }
        GameObject parts = Instantiate<GameObject>(this.stonePartsPrefab, this.stonesParent);
        parts.transform.position = position;
        parts.SetActive(true);
    }

    /// <summary>
    /// Breaks every stone (but the admin walls) within radius of position, as an explosion does.
    /// </summary>
    public void BreakStonesNear(Vector2 position, float radius) {
        foreach (DropStoneBehaviour stone in this.roundStones.ToList()) {
            if (stone != null && Vector2.Distance(stone.transform.position, position) <= radius) {
                this.roundStones.Remove(stone);
                stone.Break();
            }
        }
        foreach (SquareStoneBehaviour stone in this.squareStones.ToList()) {
            if (stone != null && !stone.isAdmin && Vector2.Distance(stone.transform.position, position) <= radius) {
                this.squareStones.Remove(stone);
                stone.Break();
            }
        }
    }

    public void Save(bool full) {
        this.roundStones.RemoveAll(stone => stone == null);
        this.squareStones.RemoveAll(stone => stone == null);
        this.roundStones.ForEach(stone => stone.Save(full));
        this.squareStones.ForEach(stone => stone.Save());
    }
}
