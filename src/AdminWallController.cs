using System.Linq;
using UnityEngine;

/// <summary>
/// Places the undiggable boundary walls (admin stones) down both sides of the map once the map
/// exists. The stones are stored at once; later starts load them with the other stones.
/// </summary>
public class AdminWallController : Singleton<AdminWallController> {
    public SquareStoneBehaviour wallPrefab;
    public Transform parent;
    /// <summary>
    /// Columns of the left and right walls, and the lowest row they reach (rows go down from -1).
    /// </summary>
    public int leftX = -1;
    public int rightX = 20;
    public int bottomY = -100;

    private bool spawned;

    public void SpawnWalls() {
        if (this.spawned || this.wallPrefab == null) {
            return;
        }
        this.spawned = true;
        if (Singleton<DBController>.Instance.GetObjects<DBDataStone>().ToList().Any(s => s.IsAdmin)) {
            return;
        }
        for (int y = -1; y >= this.bottomY; y--) {
            SpawnWall(this.leftX, y);
            SpawnWall(this.rightX, y);
        }
    }

    private void SpawnWall(int x, int y) {
        GameObject go = Instantiate<GameObject>(this.wallPrefab.gameObject);
        if (this.parent != null) {
            go.transform.SetParent(this.parent);
        }
        go.transform.position = new Vector3(x, y, 0f);
        go.SetActive(true);
        SquareStoneBehaviour stone = go.GetComponent<SquareStoneBehaviour>();
        stone.isAdmin = true;
        stone.data = new DBDataStone();
        stone.Save();
    }
}
