/*
 * A solid map block with its decorations and collider. Loading copies digability into Element and
 * gives top-row blocks (y 0) shadow and grass picked by column. UpdateInnerCorners pulls corner
 * fill sprites from SpritePool when two adjoining neighbours are empty, and it and CheckNeighbours
 * decide whether the collider is on. SetMaterialForAll records materials whose _Cutoff
 * SetCutoffForMaterialAll and Destroy later drive.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteRenderer))]
public class FilledBlockController : BlockController<DBDataFilledBlock>
{

	public Collider2D collider;

	protected GameObject containObject;
	protected ContainObjectType containType;

	protected Material LastSetMaterial;
	protected Material GrassMaterial;

	private System.Func<float, float> revertFunc;

	public SpriteRenderer TopShadow;
	public SpriteRenderer TopShadowMask;
	public SpriteRenderer Grass;

	public SpriteRenderer LeftBottomFill;
	public SpriteRenderer LeftTopFill;
	public SpriteRenderer RightBottomFill;
	public SpriteRenderer RightTopFill;

	readonly List<SpriteRenderer> subfillRenderers = new List<SpriteRenderer>();

	private bool isDigable = true;

	//List of material used to cutoff effect while block drop/fill
	protected List<Material> UpdateMaterialList = new List<Material> ( 2 );

	/// <summary>
	/// The setter mirrors the value into Element so saved data matches, so Element must already
	/// exist.
	/// </summary>
	public override bool IsDigable
	{
		get { return isDigable; }
		set
		{
			isDigable = value;
			Element.IsDigable = isDigable;
		}
	}
	/// <summary>
	/// A filled block never reports empty or top door, and assignments are ignored.
	/// </summary>
	public override bool IsEmpty { get { return false; } set { } }
	public override bool IsTopDoor { get { return false; } set { } }

	public override GameObject ContainObject { get { return containObject; } set { containObject = value; } }
	public override bool IsContainItem { get { return containObject != null; } }
	public override ContainObjectType ContainType { get { return containType; } set { containType = value; } }

	public override void LoadFromXElement ( DBDataBlock element )
	{
		base.LoadFromXElement ( element );

		// TopShadow & Grass
		DBDataFilledBlock d = (DBDataFilledBlock)element;
		IsDigable = d.IsDigable;

		// The sprite index is the column modulo the sprite count: x 7 with 3 shadow sprites gives
		// 1. A negative x leaves a negative remainder, which the setters read as hide.
		if ( Position.y == 0 )
		{
			SetTopShadow ( ( int ) Position.x % Singleton<MapController>.Instance.TopShadowSprites.Length );
			SetGrass ( ( int ) Position.x % Singleton<MapController>.Instance.TopGrassSprites.Length );
		}
	}

	/// <summary>
	/// A negative index hides the shadow. Otherwise the shadow is created on first use as a copy of
	/// the Map.FilledFull template, keeping its local position and scale.
	/// </summary>
	public void SetTopShadow ( int index )
	{
		if ( index < 0 )
		{
			if ( TopShadow != null )
				TopShadow.gameObject.SetActive ( false );
			return;
		}
		if ( TopShadow == null )
		{
			GameObject go = Instantiate ( Singleton<Map>.Instance.FilledFull.TopShadow.gameObject );

			go.transform.SetParent ( transform );
			go.transform.localPosition = Singleton<Map>.Instance.FilledFull.TopShadow.transform.localPosition;
			go.transform.localScale = Singleton<Map>.Instance.FilledFull.TopShadow.transform.localScale;
			TopShadow = go.GetComponent<SpriteRenderer> ();
		}
		TopShadow.gameObject.SetActive ( true );
		// With height 1.12 and offset 0.06 the box spans -0.5 to 0.62 locally, so it keeps a unit
		// block's bottom edge and rises 0.12 above its top.
		if ( collider != null )
		{
			( collider as BoxCollider2D ).size = new Vector2 ( 1f, 1.12f );
			( collider as BoxCollider2D ).offset = new Vector2 ( 0f, 0.06f );
		}

		TopShadow.sprite = Singleton<MapController>.Instance.TopShadowSprites [ index ];
		// TopShadowMask is not created here, so it must already be assigned.
		TopShadowMask.sprite = TopShadow.sprite;
	}

	public void SetGrass ( int index )
	{
		if ( index < 0 )
		{
			if ( Grass != null )
				Grass.gameObject.SetActive ( false );
			return;
		}
		if ( Grass == null )
		{
			GameObject go = Instantiate ( Singleton<Map>.Instance.FilledFull.Grass.gameObject );

			go.transform.SetParent ( transform );
			go.transform.localPosition = Singleton<Map>.Instance.FilledFull.Grass.transform.localPosition;
			go.transform.localScale = Singleton<Map>.Instance.FilledFull.Grass.transform.localScale;
			Grass = go.GetComponent<SpriteRenderer> ();
		}
		Grass.gameObject.SetActive ( true );
		Grass.sprite = Singleton<MapController>.Instance.TopGrassSprites [ index ];

	}

	public void SetLeftBottomFill ( bool active )
	{
		SetFill ( ref LeftBottomFill, Singleton<Map>.Instance.FilledFull.LeftBottomFill, active );
	}
	public void SetLeftTopFill ( bool active )
	{
		SetFill ( ref LeftTopFill, Singleton<Map>.Instance.FilledFull.LeftTopFill, active );
	}
	public void SetRightBottomFill ( bool active )
	{
		SetFill ( ref RightBottomFill, Singleton<Map>.Instance.FilledFull.RightBottomFill, active );
	}
	public void SetRightTopFill ( bool active )
	{
		SetFill ( ref RightTopFill, Singleton<Map>.Instance.FilledFull.RightTopFill, active );
	}

	/// <summary>
	/// Passing the field by ref lets this method store the pooled renderer in it or clear it. On
	/// enable, a renderer is fetched only if none is held, then matched to the template. On disable
	/// it goes back to SpritePool and the field becomes null, so the next enable fetches again.
	/// </summary>
	private void SetFill ( ref SpriteRenderer sr, SpriteRenderer prefab, bool value )
	{
		if ( value )
		{
			if ( sr == null )
			{
				sr = SpritePool.GetSprite ( prefab.color, prefab.sortingOrder, prefab.sortingLayerID );
				sr.transform.SetParent ( transform );
				sr.transform.localPosition = prefab.transform.localPosition;
				sr.transform.localScale = prefab.transform.localScale;
				sr.transform.localRotation = prefab.transform.localRotation;
				sr.sprite = prefab.sprite;
			}
			sr.gameObject.SetActive ( true );
		}
		else if ( sr != null )
		{
			SpritePool.DisableObject ( sr );
			sr = null;
		}
	}

	public override void UpdateSubFill ( float perc )
	{

		// The input is shifted by 0.15 before revertFunc maps it to _Cutoff, so 0.5 is passed as
		// 0.65. Nothing happens when CurrentSubfillMaterial is null.
		perc += 0.15f;

		if ( CurrentSubfillMaterial != null )
			CurrentSubfillMaterial.SetFloat ( "_Cutoff", revertFunc.Invoke(perc) );
	}

	/// <summary>
	/// A corner fill shows only when both neighbours on that corner's sides exist and are empty,
	/// e.g. empty left and top gives LeftTopFill. Each other corner is returned to the pool.
	/// </summary>
	public void UpdateInnerCorners ()
	{
		var pos = transform.position;
		var top = Singleton<MapController>.Instance.GetNeighbour((Vector2)pos, Direction.Up);
		var bot = Singleton<MapController>.Instance.GetNeighbour((Vector2)pos, Direction.Down);
		var left = Singleton<MapController>.Instance.GetNeighbour((Vector2)pos, Direction.Left);
		var right = Singleton<MapController>.Instance.GetNeighbour((Vector2)pos, Direction.Right);

		SetFill ( ref LeftTopFill, Singleton<Map>.Instance.FilledFull.LeftTopFill, left != null && left.IsEmpty && top != null && top.IsEmpty );
		SetFill ( ref RightTopFill, Singleton<Map>.Instance.FilledFull.RightTopFill, right != null && right.IsEmpty && top != null && top.IsEmpty );
		SetFill ( ref LeftBottomFill, Singleton<Map>.Instance.FilledFull.LeftBottomFill, left != null && left.IsEmpty && bot != null && bot.IsEmpty );
		SetFill ( ref RightBottomFill, Singleton<Map>.Instance.FilledFull.RightBottomFill, right != null && right.IsEmpty && bot != null && bot.IsEmpty );

		// Top-row blocks drop their collider in Start, so they stop here.
		if ( collider == null )
			return;

		// Enable collider if all surrounding blocks exist and at least one of them is empty
		collider.enabled = top != null && bot != null && left != null && right != null && ( top.IsEmpty || bot.IsEmpty || right.IsEmpty || left.IsEmpty );
	}
	public override void UnsetSubFill ()
	{
		if ( subfillRenderers.Count > 0 )
		{
			foreach ( var sr in subfillRenderers )
				sr.material = LastSubfillMaterial;
		}
	}

	/// <summary>
	/// Assigns the material to this renderer and to active children not named "Grass". It appends
	/// the material to UpdateMaterialList without clearing it, so repeated calls add up. Grass
	/// either takes grassMaterial, which is also recorded, or is hidden when disableGrass is set.
	/// </summary>
	public void SetMaterialForAll ( Material material, Material grassMaterial, bool disableGrass )
	{
		this.GetComponent<SpriteRenderer> ().material = material;
		LastSetMaterial = material;
		GrassMaterial = grassMaterial;
		foreach ( var spriteRenderer in this.GetComponentsInChildren<SpriteRenderer> () )
		{
			// Inactive children are skipped and keep their earlier material.
			if ( spriteRenderer.gameObject.activeInHierarchy && spriteRenderer.name != "Grass" )
				spriteRenderer.sharedMaterial = material;
		}
		UpdateMaterialList.Add ( material );
		if ( Grass != null )
		{
			if ( disableGrass )
				SetGrass ( -1 );
			else
			{
				Grass.sharedMaterial = grassMaterial;
				UpdateMaterialList.Add ( grassMaterial );
			}
		}
	}

	public void DisableSpriteRenderer ()
	{
		this.GetComponent<SpriteRenderer>().enabled = false;
	}

	/// <summary>
	/// Setting _Cutoff on a shared material affects every renderer using it, not only this block.
	/// </summary>
	public void SetCutoffForMaterialAll ( float cutoff )
	{
		foreach ( Material materialForUpdate in UpdateMaterialList )
		{
			materialForUpdate.SetFloat ( "_Cutoff", cutoff );
		}
	}

	public override void Destroy ()
	{
		// The cell is marked empty for pathfinding first. Cutoff is reset to 1.0 only if
		// SetMaterialForAll has run, then decoration renderers go to SpritePool before the base
		// teardown.
		CellPathfind.Instance.SetEmpty ( ( int ) Position.x, ( int ) Position.y );

		if ( LastSetMaterial )
			SetCutoffForMaterialAll ( 1.0f );

		SpritePool.DisableObject ( LeftBottomFill );
		SpritePool.DisableObject ( LeftTopFill );
		SpritePool.DisableObject ( RightBottomFill );
		SpritePool.DisableObject ( RightTopFill );
		SpritePool.DisableObject ( Grass );
		SpritePool.DisableObject ( Stones );
		base.Destroy ();
	}

	public override void CreateElement ()
	{
		Element = new DBDataFilledBlock ();
		Element.IsDigable = true;
	}

	public void EnableColliders ()
	{
		if ( collider != null )
			collider.enabled = true;
	}
	public void DisableColliders ()
	{
		if ( collider != null )
			collider.enabled = false;
	}

	void Start ()
	{
		// Top-row blocks get no collider: it is disabled and the reference nulled, so later enable
		// or disable calls and neighbour checks leave it alone.
		transform.parent = Singleton<MapController>.Instance.ParentInHierarchy.transform;

		// TopShadow
		if ( Position.y == 0 )
		{
			DisableColliders ();
			collider = null;
		}
	}

	void OnDestroy ()
	{
		// The map null check covers teardown after the MapController is gone.
		if ( Position.y == 0 && Singleton<MapController>.Instance != null )
			Singleton<MapController>.Instance.UpdateTopCollidersInfo ( ( int ) Position.x, false );
	}

	/// <summary>
	/// Enables the collider if any of the eight surrounding cells is missing, empty or throws when
	/// read, and disables it when all are filled. Cells with x outside 0..Map.Width-1, above y 0 or
	/// at or beyond Map.Depth are skipped. So at (0,0), on a map wider than one column with
	/// positive Depth, only (0,-1), (1,-1) and (1,0) are checked.
	/// </summary>
	public override void CheckNeighbours ()
	{
		bool isEnable = false;
		for ( int i = -1; i <= 1; ++i )
		{
			for ( int j = -1; j <= 1; ++j )
			{
				if ( i == 0 && j == 0 )
					continue;
				if ( ( Position.x + i < 0 ) || ( Position.y + j > 0 ) || ( Position.x + i >= Map.Width ) || ( Position.y + j >= Map.Depth ) )
					continue;
				BlockController nBC = Singleton<MapController>.Instance.getBC ( new Vector2 ( Position.x + i, Position.y + j ) );

				if ( nBC == null )
				{
					isEnable = true;
					break;
				}

				try
				{
					isEnable = nBC.IsEmpty;
					if ( isEnable )
					{
						break;
					}
				}
				catch
				{
					isEnable = true;
					break;
				}
			}
			// Inner breaks leave only the column loop; this one ends the whole scan once a reason
			// to enable is found.
			if ( isEnable )
			{
				break;
			}
		}

		if ( isEnable )
			EnableColliders ();
		else
			DisableColliders ();
	}

}
