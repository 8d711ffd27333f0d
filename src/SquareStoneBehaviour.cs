/*
 * A fixed square stone stored as a DBDataStone record. It unregisters from StonesController when
 * destroyed.
 */
using UnityEngine;

public class SquareStoneBehaviour : BreakableMonoBehaviour {

    public DBDataStone _data;

    public DBDataStone data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
        }
    }

    public bool isAdmin;

    public SpriteRenderer Sprite;

    void OnDestroy()
    {
        Singleton<StonesController>.Instance.RemoveSquareStone(this);
    }

    /// <summary>
    /// Unlike the round stone, it always writes: Y is always negated, Circle is false and the
    /// isAdmin flag is copied.
    /// </summary>
    public void Save()
    {
        data.Sprite = Sprite.sprite.name;
        data.Circle = false;
        data.PositionX = transform.position.x;
        data.PositionY = -transform.position.y;
        data.IsAdmin = isAdmin;
        Singleton<DBController>.Instance.AddObject(data, false);
    }

    /// <summary>
    /// Unlike the round stone's Break, it only queues deletion and destroys the object, with no
    /// dust or fragments.
    /// </summary>
    public override void Break()
    {
        Singleton<DBController>.Instance.AddToDeletableList(data);
        Destroy(gameObject);
    }
}
