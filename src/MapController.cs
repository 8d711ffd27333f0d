using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Map services: it loads the map from its 4x5 chunks or makes a new one, finds blocks by position,
/// digs, and keeps borders, corners, colliders and the surface holes in step with the neighbours.
/// </summary>
public class MapController : Singleton<MapController> {
    public GameObject ParentInHierarchy;
    // Surface blocks take these by column, cyclically.
    public Sprite[] TopShadowSprites;
    public Sprite[] TopGrassSprites;

    public bool IsLoaded { get; private set; }

    void Start() {
        LoadMap();
    }

    /// <summary>
    /// Loads every block from the stored chunks. With none stored (a new game) the map is made and
    /// stored first: filled, diggable blocks on every cell.
    /// </summary>
    public void LoadMap() {
        if (this.IsLoaded) {
            return;
        }
        this.IsLoaded = true;
        DBController db = Singleton<DBController>.Instance;
        List<ChunkData> chunks = db.GetObjects<ChunkData>().ToList();
        if (chunks.Count == 0) {
            chunks = CreateChunks();
            chunks.ForEach(chunk => db.AddObject(chunk));
        }
        Map map = Singleton<Map>.Instance;
        foreach (ChunkData chunk in chunks) {
            foreach (DBDataBlock cell in chunk.cells) {
                if (cell != null) {
                    map.CreateBlock(cell);
                }
            }
        }
        // Inner corners and colliders of filled blocks are not saved; they follow the neighbours.
        for (int x = 0; x < Map.Width; x++) {
            for (int row = 0; row < Map.Depth; row++) {
                FilledBlockController filled = map.GetBlockController(x, row) as FilledBlockController;
                if (filled != null) {
                    Refresh(filled);
                }
            }
        }
    }

    /// <summary>
    /// Cells are laid out as DBController.AddBlockToChunk reads them: column by column, 5 a column.
    /// </summary>
    private List<ChunkData> CreateChunks() {
        List<ChunkData> chunks = new List<ChunkData>();
        for (int cx = 0; cx < Map.Width / DBController.CHUNK_SIDE_SIZEX; cx++) {
            for (int cy = 0; cy < Map.Depth / DBController.CHUNK_SIDE_SIZEY; cy++) {
                ChunkData chunk = new ChunkData();
                chunk.x = cx;
                chunk.y = cy;
                for (int i = 0; i < chunk.cells.Length; i++) {
                    DBDataFilledBlock block = new DBDataFilledBlock();
                    block.IsDigable = true;
                    block.PositionX = cx * DBController.CHUNK_SIDE_SIZEX + i / DBController.CHUNK_SIDE_SIZEY;
                    block.PositionY = -(cy * DBController.CHUNK_SIDE_SIZEY + i % DBController.CHUNK_SIDE_SIZEY);
                    chunk.cells[i] = block;
                }
                chunks.Add(chunk);
            }
        }
        return chunks;
    }

    /// <summary>
    /// The block at a world position (rounded to its cell), or null.
    /// </summary>
    public BlockController getBC(Vector2 worldPos) {
        return Singleton<Map>.Instance.GetBlockController(Mathf.RoundToInt(worldPos.x), -Mathf.RoundToInt(worldPos.y));
    }

    /// <summary>
    /// y is a row index when yIsRow, else a world y (zero or below).
    /// </summary>
    public BlockController getBC(int x, int y, bool yIsRow) {
        return Singleton<Map>.Instance.GetBlockController(x, yIsRow ? y : -y);
    }

    public BlockController GetNeighbour(Vector2 worldPos, Direction direction) {
        return getBC(worldPos + Offset(direction));
    }

    private static Vector2 Offset(Direction direction) {
        switch (direction) {
            case Direction.Up:
                return new Vector2(0, 1);
            case Direction.Down:
                return new Vector2(0, -1);
            case Direction.Left:
                return new Vector2(-1, 0);
            case Direction.Right:
                return new Vector2(1, 0);
            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Each surface hole takes the colliders that suit its neighbours (a side next to another
    /// hole loses its slope). Runs once the map and the first full save are done.
    /// </summary>
    public void UpdateTopCollidersInfo() {
        for (int x = 0; x < Map.Width; x++) {
            UpdateTopColliders(x);
        }
    }

    /// <summary>
    /// The surface block of column x is gone (exists false): the holes at x and beside it re-pick
    /// their colliders.
    /// </summary>
    public void UpdateTopCollidersInfo(int x, bool exists) {
        if (exists) {
            return;
        }
        for (int i = x - 1; i <= x + 1; i++) {
            UpdateTopColliders(i);
        }
    }

    private void UpdateTopColliders(int x) {
        TopBlockController hole = Singleton<Map>.Instance.GetBlockController(x, 0) as TopBlockController;
        if (hole != null) {
            hole.UpdateColliders(false);
        }
    }

    /// <summary>
    /// Brings the blocks on and around a cell in line with their neighbours.
    /// </summary>
    public void UpdateNeighbourBlocks(Vector2 worldPos) {
        UpdateNeighbourBlocks(Mathf.RoundToInt(worldPos.x), -Mathf.RoundToInt(worldPos.y), true, new List<BlockController>());
    }

    private void UpdateNeighbourBlocks(int x, int row, bool withCenter, List<BlockController> changed) {
        for (int i = -1; i <= 1; i++) {
            for (int j = -1; j <= 1; j++) {
                BlockController bc = Singleton<Map>.Instance.GetBlockController(x + i, row + j);
                if (bc != null && (withCenter || i != 0 || j != 0)) {
                    Refresh(bc);
                    changed.Add(bc);
                }
            }
        }
    }

    /// <summary>
    /// A filled block redoes its inner corners and collider; an empty block whose borders change
    /// is redrawn and queued for the next save.
    /// </summary>
    private void Refresh(BlockController bc) {
        FilledBlockController filled = bc as FilledBlockController;
        if (filled != null) {
            filled.UpdateInnerCorners();
            filled.CheckNeighbours();
            return;
        }
        EmptyBlockController empty = (EmptyBlockController)bc;
        SpriteFlags flags = GetFlags((int)empty.Position.x, -(int)empty.Position.y);
        if (SFHelper.StringToSpriteFlags(empty.Element.Flags) == flags) {
            return;
        }
        empty.SetSprite(flags);
        // New border pieces take the block's own random sprites.
        empty.SetBorderSprite(new EmptyBlockController.RandomSprites(empty.Element.RndSprites));
        Singleton<DBController>.Instance.AddToChangeList(empty.Position);
    }

    /// <summary>
    /// An empty cell has a border on each side where ground is (a filled block, or the rock outside
    /// the grid; the sky above the surface is open), and an outer corner where both sides of a
    /// corner are open but the cell across it is ground.
    /// </summary>
    private SpriteFlags GetFlags(int x, int row) {
        bool top = IsGround(x, row - 1);
        bool left = IsGround(x - 1, row);
        bool right = IsGround(x + 1, row);
        bool bottom = IsGround(x, row + 1);
        SpriteFlags flags = SpriteFlags.None;
        if (top) {
            flags |= SpriteFlags.TopBorder;
        }
        if (left) {
            flags |= SpriteFlags.LeftBorder;
        }
        if (right) {
            flags |= SpriteFlags.RightBorder;
        }
        if (bottom) {
            flags |= SpriteFlags.BottomBorder;
        }
        if (!top && !left && IsGround(x - 1, row - 1)) {
            flags |= SpriteFlags.TopLeftCorner;
        }
        if (!top && !right && IsGround(x + 1, row - 1)) {
            flags |= SpriteFlags.TopRightCorner;
        }
        if (!bottom && !left && IsGround(x - 1, row + 1)) {
            flags |= SpriteFlags.BottomLeftCorner;
        }
        if (!bottom && !right && IsGround(x + 1, row + 1)) {
            flags |= SpriteFlags.BottomRightCorner;
        }
        return flags;
    }

    private bool IsGround(int x, int row) {
        if (row < 0) {
            return false;
        }
        if (x < 0 || x >= Map.Width || row >= Map.Depth) {
            return true;
        }
        BlockController bc = Singleton<Map>.Instance.GetBlockController(x, row);
        return bc != null && !bc.IsEmpty;
    }

    /// <summary>
    /// Puts an empty block (a hole on the surface row) in place of a filled one and brings the
    /// neighbours in line. A block that is not diggable stays unless force is set, and so does a
    /// block already dug. The item buried in the cell is set free; a stone resting in the cell
    /// above starts to shake and drop. The new block goes to the delete list, changed empty
    /// neighbours to the change list. item is the freed item or null, emptyBlock the new block,
    /// changedBlocks the refreshed neighbours, destroyedBlocks the dug block; direction is the side
    /// the dig comes from, which the plain map does not need.
    /// </summary>
    public void DigBlock(ref FilledBlockController block, out ItemBehaviour item, out GameObject emptyBlock, out List<BlockController> changedBlocks, out List<BlockController> destroyedBlocks, Direction direction, bool force, bool withoutDust, bool sourceIsGeneration) {
        item = null;
        emptyBlock = null;
        changedBlocks = new List<BlockController>();
        destroyedBlocks = new List<BlockController>();
        Map map = Singleton<Map>.Instance;
        int x = (int)block.Position.x;
        int row = -(int)block.Position.y;
        if (map.GetBlockController(x, row) != block || (!force && !block.IsDigable)) {
            return;
        }
        block.Destroy();
        destroyedBlocks.Add(block);

        EmptyBlockController empty = map.CreateEmptyBlock(x, row, GetFlags(x, row));
        emptyBlock = empty.gameObject;
        Singleton<DBController>.Instance.AddToDeletableList(new Vector2D(x, -row));
        UpdateNeighbourBlocks(x, row, false, changedBlocks);
        if (row == 0) {
            ((TopBlockController)empty).UpdateHoleSprite();
            QueueHoles(x);
        }

        item = FreeItem(x, row);
        DropStone(x, row - 1, sourceIsGeneration);
        if (!withoutDust) {
            PlayDustAnim(block.Position);
        }
    }

    /// <summary>
    /// A new hole redraws the whole run of holes it joins, so every hole of the run is saved.
    /// </summary>
    private void QueueHoles(int x) {
        Map map = Singleton<Map>.Instance;
        for (int step = -1; step <= 1; step += 2) {
            for (int i = x + step; map.GetBlockController(i, 0) is TopBlockController; i += step) {
                Singleton<DBController>.Instance.AddToChangeList(new Vector2(i, 0));
            }
        }
    }

    private ItemBehaviour FreeItem(int x, int row) {
        ItemBehaviour item = Singleton<ItemsController>.Instance.GetBuriedItem(new Vector2(x, -row));
        if (item != null) {
            item.IsContainded = false;
            item.WaitForPickup();
        }
        return item;
    }

    /// <summary>
    /// A round stone held by the filled block of a cell loses its support.
    /// </summary>
    private void DropStone(int x, int row, bool sourceIsGeneration) {
        if (!(Singleton<Map>.Instance.GetBlockController(x, row) is FilledBlockController)) {
            return;
        }
        DropStoneBehaviour stone = Singleton<StonesController>.Instance.GetRoundStoneAt(new Vector2(x, -row));
        if (stone != null) {
            stone.ShakeAndDrop(sourceIsGeneration);
        }
    }

    public void PlayDustAnim(Vector3 position) {
        DustSpawner.Instance.SpawnDust(position);
    }

    /// <summary>
    /// Gold paid for an item when it is sold: its price for each unit.
    /// </summary>
    public int GetCostForItem(ItemBehaviour item) {
        return item.price * item.GetCount();
    }

    public void SaveDino() {
        // The plain map places no dinosaur bones (EmptyBlockController.SetDino), so there is no
        // dino state to save.
    }
}
