using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of passable cells for path finding, keyed by world block position (x, y with y <= 0 under
/// the surface). Init reads the map's blocks; a dug block becomes passable through SetEmpty. Cells
/// above the surface are open; unknown cells below it are solid.
/// </summary>
public class CellPathfind {
    private static CellPathfind instance;

    public static CellPathfind Instance {
        get {
            if (instance == null) {
                instance = new CellPathfind();
            }
            return instance;
        }
    }

    private readonly Dictionary<(int x, int y), bool> cells = new Dictionary<(int x, int y), bool>();

    public void Init() {
        this.cells.Clear();
        Transform blocks = Singleton<MapController>.Instance.ParentInHierarchy.transform;
        for (int i = 0; i < blocks.childCount; i++) {
            BlockController block = blocks.GetChild(i).GetComponent<BlockController>();
            if (block != null) {
                this.cells[((int)block.Position.x, (int)block.Position.y)] = block.IsEmpty;
            }
        }
    }

    public void SetEmpty(int x, int y) {
        this.cells[(x, y)] = true;
    }

    public bool IsEmpty(int x, int y) {
        bool empty;
        if (this.cells.TryGetValue((x, y), out empty)) {
            return empty;
        }
        return y > 0;
    }

    /// <summary>
    /// Shortest path of passable cells from one world point to another (4 directions), as cell
    /// centres after the start; null when there is none within maxSteps cells searched.
    /// </summary>
    public List<Vector2> FindPath(Vector2 from, Vector2 to, int maxSteps = 2000) {
        (int x, int y) start = (Mathf.RoundToInt(from.x), Mathf.RoundToInt(from.y));
        (int x, int y) goal = (Mathf.RoundToInt(to.x), Mathf.RoundToInt(to.y));
        Dictionary<(int x, int y), (int x, int y)> cameFrom = new Dictionary<(int x, int y), (int x, int y)>();
        Queue<(int x, int y)> open = new Queue<(int x, int y)>();
        cameFrom[start] = start;
        open.Enqueue(start);
        int steps = 0;
        while (open.Count > 0 && steps++ < maxSteps) {
            (int x, int y) cell = open.Dequeue();
            if (cell.x == goal.x && cell.y == goal.y) {
                List<Vector2> path = new List<Vector2>();
                while (cell.x != start.x || cell.y != start.y) {
                    path.Add(new Vector2(cell.x, cell.y));
                    cell = cameFrom[cell];
                }
                path.Reverse();
                return path;
            }
            (int x, int y)[] next = {
                (cell.x + 1, cell.y), (cell.x - 1, cell.y),
                (cell.x, cell.y + 1), (cell.x, cell.y - 1)
            };
            foreach ((int x, int y) n in next) {
                if (!cameFrom.ContainsKey(n) && IsEmpty(n.x, n.y)) {
                    cameFrom[n] = cell;
                    open.Enqueue(n);
                }
            }
        }
        return null;
    }
}
