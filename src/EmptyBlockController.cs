/*
 * Implements an empty map block: it reports itself as empty, not diggable and holding nothing. It
 * draws up to four borders and four outer corners, each switched on or off by the SpriteFlags
 * stored in its element. Border renderers come from SpritePool and are set up after the matching
 * renderer on Map's EmptyFull template. They go back to the pool when switched off, unless
 * ToggleBorders only hides them. Loading applies the stored flags first and then the border sprite
 * variants, taken from the stored comma-separated indices or picked at random by the Map, and
 * writes both back to the element.
 */
using UnityEngine;

public class EmptyBlockController : BlockController<DBDataEmptyBLock> {

    [Header("Borders")]
    public SpriteRenderer topBorder;
    public SpriteRenderer leftBorder;
    public SpriteRenderer rightBorder;
    public SpriteRenderer bottomBorder;

    [Header("Outer corners")]
    public SpriteRenderer leftTopOCorner;
    public SpriteRenderer rightTopOCorner;
    public SpriteRenderer leftBottomOCorner;
    public SpriteRenderer rightBottomOCorner;

    protected GameObject containObject;
    
	[System.Obsolete("Только через сеттеры!")]
    public GameObject Dino;	

    #region SPAWN DESTROY

    public override bool IsDigable
    {
        get { return false; }
        // Assignments are ignored; an empty block always reports false here.
        set { return; }
    }

    public override bool IsEmpty
    {
        get { return true; }
        set { return; }
    }

    public override bool IsTopDoor
    {
        get { return false; }
        set { return; }
    }

    public override GameObject ContainObject
    {
        get { return null; }
        set { return; }
    }

    public override bool IsContainItem
    {
        get { return false; }
    }

    public override ContainObjectType ContainType
    {
        get { return ContainObjectType.None; }
        set { return; }
    }

    private void InitBordersList()
    {
       
    }

    public override void CreateElement()
    {
        Element = new DBDataEmptyBLock();
    }
   
    #endregion

    public override void UpdateSubFill(float perc)
    { }

    public override void UnsetSubFill()
    { }

    public override void LoadFromXElement(DBDataBlock element)
    {
        base.LoadFromXElement(element);

        Sprite sprite = null;

        DBDataEmptyBLock iBlock = (DBDataEmptyBLock)element;
        string RndSprites = iBlock.RndSprites;
        // Flags are applied first so the border renderers for flagged sides exist; SetBorderSprite
        // only assigns sprites to renderers that already exist.
        SetSprite(SFHelper.StringToSpriteFlags(iBlock.Flags));

        // A null or empty RndSprites takes a fresh random set from the Map, which SetBorderSprite
        // then saves back into the element.
        if (RndSprites == null || string.IsNullOrEmpty(RndSprites))
        {
            SetBorderSprite(Singleton<Map>.Instance.GetRandomBorderSprites());
        }
        else
        {
            SetBorderSprite(new RandomSprites(RndSprites));
        }
    }

	public void SetDino(Sprite sprite){
		// A null sprite hides an existing Dino and creates nothing.
		if (sprite == null) {
	
			if(Dino != null)
				Dino.SetActive(false);
			return;
		}
		// The Dino object is created only on first need, copied from the EmptyFull template's Dino
		// along with its local position and scale.
		if (Dino == null) {
			GameObject go = GameObject.Instantiate(Singleton<Map>.Instance.EmptyFull.Dino.gameObject);
			go.transform.SetParent( transform);
			go.transform.localPosition = Singleton<Map>.Instance.EmptyFull.Dino.transform.localPosition;
			go.transform.localScale = Singleton<Map>.Instance.EmptyFull.Dino.transform.localScale;

			Dino = go;
		}
		Dino.SetActive (true);
		
		Dino.SetSprite( sprite);
	}
       
    public void SetBorderSprite(RandomSprites randomSprites)
    {
        // Each index selects an entry of the Map's borderSprites, so an index outside that array
        // throws.
        SetSpriteBorder(ref topBorder, Singleton<Map>.Instance.EmptyFull.topBorder, Singleton<Map>.Instance.borderSprites[randomSprites.top]);
        SetSpriteBorder(ref leftBorder, Singleton<Map>.Instance.EmptyFull.leftBorder, Singleton<Map>.Instance.borderSprites[randomSprites.left]);        
        SetSpriteBorder(ref rightBorder, Singleton<Map>.Instance.EmptyFull.rightBorder, Singleton<Map>.Instance.borderSprites[randomSprites.right]);
        SetSpriteBorder(ref bottomBorder, Singleton<Map>.Instance.EmptyFull.bottomBorder, Singleton<Map>.Instance.borderSprites[randomSprites.bottom]);
        // The chosen indices are saved as text: top 1, left 0, right 3 and bottom 2 become
        // "1,0,3,2".
        Element.RndSprites = randomSprites.ToString();
    }

    private void SetSpriteBorder(ref SpriteRenderer border, SpriteRenderer prefab, Sprite sprite)
    {
        // Borders that were not spawned are left alone, so a side turned off by the flags gets no
        // sprite here.
        if (border == null)
        {
            return;
        }

        if (sprite != null)
        {
            if (border == null)
            {
                border = SpawnRenderer(prefab);
            }
            border.sprite = sprite;
        }
        else if (border != null)
        {
            border.sprite = null;
        }
    }

    public void SetSprite(SpriteFlags flags)
    {
        SetActiveBorder(ref topBorder, Singleton<Map>.Instance.EmptyFull.topBorder, SFHelper.TopBorder(flags));

        SetActiveBorder(ref leftBorder, Singleton<Map>.Instance.EmptyFull.leftBorder, SFHelper.LeftBorder(flags));

        SetActiveBorder(ref rightBorder, Singleton<Map>.Instance.EmptyFull.rightBorder, SFHelper.RightBorder(flags));

        SetActiveBorder(ref bottomBorder, Singleton<Map>.Instance.EmptyFull.bottomBorder, SFHelper.BottomBorder(flags));

        SetActiveBorder(ref leftTopOCorner, Singleton<Map>.Instance.EmptyFull.leftTopOCorner, SFHelper.TopLeftCorner(flags));

        SetActiveBorder(ref rightTopOCorner, Singleton<Map>.Instance.EmptyFull.rightTopOCorner, SFHelper.TopRightCorner(flags));

        SetActiveBorder(ref leftBottomOCorner, Singleton<Map>.Instance.EmptyFull.leftBottomOCorner, SFHelper.BottomLeftCorner(flags));

        SetActiveBorder(ref rightBottomOCorner, Singleton<Map>.Instance.EmptyFull.rightBottomOCorner, SFHelper.BottomRightCorner(flags));

        // Writes the applied flags back to Element so that a later save keeps them.
        SetFlags(flags);
    }

    private void SetActiveBorder(ref SpriteRenderer border, SpriteRenderer prefab, bool value)
    {
        // A true flag spawns the renderer if it is missing and shows it; a false flag returns an
        // existing renderer to the pool and sets the field to null through ref.
        if (value)
        {
            if (border == null)
            {
                border = SpawnRenderer(prefab);
            }
            SetActive(ref border, true);
        }
        else if (border != null)
        {
            SetActive(ref border, false);
        }
    }

    private SpriteRenderer SpawnRenderer(SpriteRenderer prefab)
    {
        // The pooled renderer takes the template's color and sorting, then is reparented and given
        // the template's local transform and sprite.
        SpriteRenderer border = SpritePool.GetSprite(prefab.color, prefab.sortingOrder, prefab.sortingLayerID);
        border.transform.SetParent(transform);
        border.transform.localPosition = prefab.transform.localPosition;
        border.transform.localScale = prefab.transform.localScale;
        border.transform.localRotation = prefab.transform.localRotation;
        border.sprite = prefab.sprite;
        border.gameObject.SetActive(true);
        return border;
    }

    public void SetFlags(SpriteFlags flags)
    {
        Element.Flags = SFHelper.SpriteFlagToString(flags);
    }

    /// <summary>
    /// Shows or hides the border objects without releasing them to the pool, so later calls still
    /// find them in their fields.
    /// </summary>
    public void ToggleBorders(bool active)
    {
        SetActive(ref topBorder, active, false);
        SetActive(ref leftBorder, active, false);
        SetActive(ref rightBorder, active, false);
        SetActive(ref bottomBorder, active, false);
        SetActive(ref leftTopOCorner, active, false);
        SetActive(ref rightTopOCorner, active, false);
        SetActive(ref leftBottomOCorner, active, false);
        SetActive(ref rightBottomOCorner, active, false);
    }

    /// <summary>
    /// renderer is passed by ref so that releasing it to the pool also clears the caller's field,
    /// which lets SetActiveBorder spawn a fresh one later.
    /// </summary>
    private void SetActive(ref SpriteRenderer renderer, bool value, bool CanSendToPool = true)
    {
        if (renderer == null)
        {
            return;
        }

        if (value)
        {
            renderer.gameObject.SetActive(true);
        }
        else
        {
            if (CanSendToPool)
            {                
                SpritePool.DisableObject(renderer);
                renderer = null;
            }
            else
            {
                renderer.gameObject.SetActive(false);
            }            
        }
    }

    [System.Serializable]
    public class RandomSprites
    {
        public RandomSprites()
        { }

        public RandomSprites(string value)
        {
            // Expects four comma-separated integers in top, left, right, bottom order; fewer parts
            // throw IndexOutOfRangeException and non-numeric parts throw FormatException.
            string[] sprites = value.Split(',');
            top = int.Parse(sprites[0]);
            left = int.Parse(sprites[1]);
            right = int.Parse(sprites[2]);
            bottom = int.Parse(sprites[3]);
        }

        public int top;
        public int left;
        public int right;
        public int bottom;

        public override string ToString()
        {
            // Writes the same order the string constructor reads, so saved and loaded values
            // match.
            return top + "," + left + "," + right + "," + bottom;
        }
    }
}
