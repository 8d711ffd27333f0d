/*
 * Base for map block components. The non-generic class declares the queries and setup steps that
 * every block answers, and in Awake it parents each block under the MapController's hierarchy
 * root. The generic class binds a DBDataBlock of type T as Element and implements positioning,
 * loading, sprite and stone setup. Loading copies Element's stored coordinates onto the transform
 * and registers the block with the Map at x and negated y.
 */
using UnityEngine;
public abstract class BlockController : MonoBehaviour
{
    public Vector2 Position { get; protected set; }
    private SpriteRenderer _sr;
    public SpriteRenderer sr
    {
        get
        {
            // The renderer is looked up once and cached; Unity's null test also fetches it again
            // if the cached component was destroyed.
            if (!_sr)
            {
                _sr = GetComponent<SpriteRenderer>();
            }
            return _sr;
        }
    }

    public abstract bool IsDigable { get; set; }
    public abstract bool IsEmpty { get; set; }

    public abstract bool IsTopDoor { get; set; }

    public abstract GameObject ContainObject { get; set; }

    public abstract bool IsContainItem { get; }

    public abstract ContainObjectType ContainType { get; set; }

    protected Material LastSubfillMaterial;
    protected Material CurrentSubfillMaterial;

    public abstract void SetSprite(Sprite sprite);

    public abstract void SetLayerBorder(Sprite sprite, Color color);

    public abstract void SetStones(Sprite sprite, Color? color = null);

    public abstract void LoadFromXElement(DBDataBlock element);

    public abstract void UpdateSubFill(float perc);

    public abstract void UnsetSubFill();

    public abstract void CheckNeighbours();

    public abstract void SetPosition(Vector2 position);

    public abstract void CreateElement();

    void Awake()
    {
        transform.parent = Singleton<MapController>.Instance.ParentInHierarchy.transform;
    }

	public string GetSpriteName(){
		if (sr && sr.sprite) {
			return sr.sprite.name;
		}
		// Returns an empty string, never null, when there is no renderer or no sprite.
		return string .Empty;
	}

    public virtual void Destroy()
    {
        Object.Destroy(gameObject);
    }

}

public abstract class BlockController<T> : BlockController where T : DBDataBlock
{

	[System.Obsolete("Только через сеттеры!")]
    public SpriteRenderer Stones;

    public override void SetPosition(Vector2 position) 
    {
        transform.position = position;
        Position = position;
        // The int cast truncates toward zero, so 2.7 is stored as 2 and -2.7 as -2.
        Element.PositionX = (int)position.x;
        Element.PositionY = (int)position.y;
    }

    public override void LoadFromXElement(DBDataBlock element)
    {
        // Throws InvalidCastException if element is not a T.
        Element = (T)element;
        Vector2 position = new Vector2(Element.PositionX, Element.PositionY);
        SetPosition(position);
        // The map is indexed with y negated, so a block stored at PositionY -5 is registered in
        // row 5.
        Singleton<Map>.Instance.SetBlockController((int)position.x, -(int)position.y, this);
    }

    public T Element { get; set; }

    public override void SetSprite(Sprite sprite)
    {
        if (sr)
        {
            sr.sprite = sprite;
        }
    }

    public override void SetLayerBorder(Sprite sprite, Color color)
    {
        // Each call creates a new child border object half a unit below the block's center, drawn
        // on the Overmap layer.
        GameObject go = new GameObject();
        SpriteRenderer borderRenderer = go.AddComponent<SpriteRenderer>();
        borderRenderer.sprite = sprite;
        borderRenderer.color = color;
        borderRenderer.sortingLayerName = "Overmap";
        borderRenderer.sortingOrder = 0;
        Transform t = go.transform;
        t.SetParent(transform);
        t.localScale = Vector3.one;
        t.localPosition = new Vector3(0, -0.5f, 0);
    }

    public override void SetStones(Sprite sprite, Color? color = null)
    {
        if (!color.HasValue)
        {
            // When no color is given, the current Stones color is kept.
            color = Stones.color;
        }

        if (sprite == null)
        {
            // A null sprite hides the stones object and leaves its previous sprite in place.
            Stones.gameObject.SetActive(false);
        }
        else
        {
            Stones.gameObject.SetActive(true);
            Stones.sprite = sprite;
            Stones.color = color.Value;
        }
    }

    public T0 Cast<T0>() where T0 : BlockController
    {
        // Returns null if this block is not a T0.
        return this as T0;
    }

    public override void CheckNeighbours()
    {

    }
}
