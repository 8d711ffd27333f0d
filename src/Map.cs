using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The block grid and the templates that blocks are made from. The grid is 52 columns by 90 rows;
/// row 0 is the surface and a block of row r stands at world y = -r. The templates stay inactive in
/// the scene; their optional parts (borders, corners, fills, shadow, grass, stones, dino) are only
/// sources that a block copies from, or draws from the sprite pool, when it needs them.
/// </summary>
public class Map : Singleton<Map> {
    public const int Width = 52;
    public const int Depth = 90;

    public EmptyBlockController EmptyFull;
    public FilledBlockController FilledFull;
    // The empty block of the surface row: a hole in the ground.
    public TopBlockController TopFull;
    public Sprite[] borderSprites;

    private readonly BlockController[,] blocks = new BlockController[Width, Depth];

    // A block is named after its cell (Block_x_row), so that it can be found.
    public void SetBlockController(int x, int row, BlockController bc) {
        this.blocks[x, row] = bc;
        bc.name = "Block_" + x + "_" + row;
    }

    /// <summary>
    /// Null outside the grid and where no block is.
    /// </summary>
    public BlockController GetBlockController(int x, int row) {
        if (x < 0 || x >= Width || row < 0 || row >= Depth) {
            return null;
        }
        BlockController bc = this.blocks[x, row];
        return bc == null ? null : bc;
    }

    public EmptyBlockController.RandomSprites GetRandomBorderSprites() {
        EmptyBlockController.RandomSprites sprites = new EmptyBlockController.RandomSprites();
        sprites.top = Random.Range(0, this.borderSprites.Length);
        sprites.left = Random.Range(0, this.borderSprites.Length);
        sprites.right = Random.Range(0, this.borderSprites.Length);
        sprites.bottom = Random.Range(0, this.borderSprites.Length);
        return sprites;
    }

    /// <summary>
    /// Makes the block that a saved element describes (a filled block, a hole in the surface row
    /// or an empty block) and loads it into the grid.
    /// </summary>
    public BlockController CreateBlock(DBDataBlock element) {
        BlockController bc = element is DBDataFilledBlock ? (BlockController)NewFilled() : NewEmpty(element.PositionY == 0);
        bc.LoadFromXElement(element);
        return bc;
    }

    /// <summary>
    /// Makes a new empty block (a hole on the surface row) with the block's own element and the
    /// given borders, and loads it into the grid.
    /// </summary>
    public EmptyBlockController CreateEmptyBlock(int x, int row, SpriteFlags flags) {
        EmptyBlockController empty = NewEmpty(row == 0);
        empty.CreateElement();
        empty.Element.PositionX = x;
        empty.Element.PositionY = -row;
        empty.Element.Flags = SFHelper.SpriteFlagToString(flags);
        empty.LoadFromXElement(empty.Element);
        return empty;
    }

    // A copy starts without the template's optional parts.
    private FilledBlockController NewFilled() {
        FilledBlockController filled = Instantiate(this.FilledFull);
        filled.TopShadow = null;
        filled.Grass = null;
        filled.LeftBottomFill = null;
        filled.LeftTopFill = null;
        filled.RightBottomFill = null;
        filled.RightTopFill = null;
        filled.Stones = null;
        filled.gameObject.SetActive(true);
        return filled;
    }

    private EmptyBlockController NewEmpty(bool surface) {
        EmptyBlockController empty = Instantiate(surface ? this.TopFull : this.EmptyFull);
        empty.topBorder = null;
        empty.leftBorder = null;
        empty.rightBorder = null;
        empty.bottomBorder = null;
        empty.leftTopOCorner = null;
        empty.rightTopOCorner = null;
        empty.leftBottomOCorner = null;
        empty.rightBottomOCorner = null;
        empty.Stones = null;
        empty.Dino = null;
        empty.gameObject.SetActive(true);
        return empty;
    }

    /// <summary>
    /// Runs before a save on exit: a block the dog is digging right now is dug at once, so that
    /// the saved map holds it dug and the dig lands in the change and delete lists.
    /// </summary>
    public void FixSaveOnDig() {
        FilledBlockController digging = DogBehaviour.instance._digObject;
        if (DogBehaviour.instance.state != MovementState.Dig || digging == null) {
            return;
        }
        ItemBehaviour item;
        GameObject emptyBlock;
        List<BlockController> changed;
        List<BlockController> destroyed;
        Singleton<MapController>.Instance.DigBlock(ref digging, out item, out emptyBlock, out changed, out destroyed, Direction.Undefined, false, true, false);
    }
}
