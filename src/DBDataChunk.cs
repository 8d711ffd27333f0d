/*
 * Defines the records that DBController stores. Types derived from DBDataAbstract are stored as
 * records of their own, each carrying the level it belongs to, and DBController's queries filter
 * them by that level. Block types have no level or OID; in the code shown they are stored only
 * inside a chunk's cells array. Vector2D is the integer position type queued for deleted blocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Sqo.Attributes;


/// <summary>
/// A pair of integer block coordinates; DBController treats its y as a negated row.
/// </summary>
public class Vector2D
{
    public int x, y;

    /// <summary>
    /// A constructor with no parameters lets serializers create instances.
    /// </summary>
    public Vector2D()
    {
    }

    public Vector2D(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

/// <summary>
/// Base type of stored records. Each subclass's constructor passes LevelController.currentLevel, so
/// records are stamped with the level active when they are created.
/// </summary>
[Serializable]
public class DBDataAbstract
{
    [Sqo.Attributes.Index]
    public int OID { get; set; }

    /// <summary>
    /// Compared with LevelController.currentLevel by GetObjects, GetObjectsAny, GetObjectsCount and
    /// GetChunk.
    /// </summary>
    public int level;

    public DBDataAbstract(int level)
    {
        this.level = level;
    }
}

[Serializable]
public class DBDataBlock
{
    public bool IsDigable;
    public int PositionX;
    public int PositionY;
}

[Serializable]
public class DBDataFilledBlock : DBDataBlock
{
}

[Serializable]
public class DBDataEmptyBLock : DBDataBlock
{
    public string Flags;
    public string RndSprites;
    public bool HoleEdgeLeft;
    public bool HoleEdgeRight;
    public string Hole;
    public string HolePosition;
}

[Serializable]
public class DBDateItem : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;
    public ItemsTypes ItemType;
    public ItemBehaviour.ItemState State;
    public int Count;

    public DBDateItem() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBDataCollection
{
    public string[] CollectionCollected;
    public Dictionary<string, ShelfStates> CollectionsShelftStates;
    public string[] NewItems;
    public string[] oldItems;
}

[Serializable]
public class DBBagData
{
    public string[] ItemsInBag;
}

[Serializable]
public class DBParametrData : DBDataAbstract
{
    [Sqo.Attributes.Index]
    public int paramid;

    public float FloatValue;
    public System.DateTime DateTimeValue;
    [Text] public String StringValue; //Stored as string in db
    public int IntValue;
    public bool BoolValue;
    public object ObjectValue;

    public DBParametrData(int paramid) : base(LevelController.currentLevel)
    {
        this.paramid = paramid;
    }

    public DBParametrData() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBDataUseableItem : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;
    public UseableItemsTypes Type;
    public bool BoolValue;
    public int IntValue;

    public DBDataUseableItem() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBDataEnemy : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public EnemyState state;
    public float StartPositionX;
    public float StartPositionY;
    public float FloatValue;
    public EnemiesTypes Type;
    public float health;

    public DBDataEnemy() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBDataStone : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public bool Circle;
    public string Sprite;
    public bool IsAdmin;

    public DBDataStone() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBDataBox : DBDataAbstract
{
    public float PositionX;

    public float PositionY;

    public string[] Items;

    public string Guid;

    public bool IsClosed;
    public BoxTypes type;
    public bool IsChest;

    public DBDataBox() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBDataKey : DBDataAbstract
{
    public float PositionX;
    public float PositionY;
    public string Guid;

    public DBDataKey() : base(LevelController.currentLevel)
    {
    }
}


[Serializable]
public class DBDataPortal : DBDataAbstract
{
    public string[] COLLECTED_PARTS_PARAM_ID;
    public string[] PARTS_IN_BAG_PARAM_ID;
    public string[] CREATED_PARTS_PARAM_ID;

    public DBDataPortal() : base(LevelController.currentLevel)
    {
    }
}

[Serializable]
public class DBAchievementData : DBDataAbstract
{
    public string achievementGuid;
    public int currentStageIndex;
    public float progress;
    public AchievementStageStatus status;

    public DBAchievementData() : base(LevelController.currentLevel)
    {
    }
}
