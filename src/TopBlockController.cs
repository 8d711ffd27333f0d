/*
 * An empty top-row block that acts as a door with a hole graphic. The Set methods keep the hole
 * sprite, edges and position in Element so LoadFromXElement can restore them. SetHoleSprite()
 * picks a full, left, right or single hole from which neighbours are also top doors, and
 * UpdateHoleSprite repeats that along the connected run. Colliders turn off on a trigger or until
 * a dropped object passes, and disabledColliders lets UpdateColliders reapply the last state after
 * swapping side colliders.
 */
using UnityEngine;
using System.Collections;

public class TopBlockController : EmptyBlockController, ITriggerListener
{
	public Sprite LeftHoleSprite;
	public Sprite RightHoleSprite;
	public Sprite SingleHoleSprite;
	public Sprite FullHoleSprite;
	const float leftHoleX = -0.28f;
	const float singleHoleX = -0.0806f;
	const float rightHoleX = 0.15f;
	const float fullHoleX = -0.015f;

	public Collider2D[] colliders;
	public Collider2D leftCollider;
	public Collider2D rightCollider;
	public Collider2D rightColliderWithoutRotation;
	public Collider2D leftColliderWithoutRotation;
	/// <summary>
	/// Change these only through the Set methods below, which also keep Element in step.
	/// </summary>
	[System.Obsolete("Только через сеттеры!")]
	public GameObject HoleEdgeLeft;
	[System.Obsolete("Только через сеттеры!")]
	public GameObject HoleEdgeRight;
	[System.Obsolete("Только через сеттеры!")]
	public GameObject Hole;

	private bool disabledColliders = false;

	public void SetHoleEdgeLeft(bool active)
	{
		HoleEdgeLeft.SetActive(active);
		Element.HoleEdgeLeft = active;
	}
	
	public void SetHoleEdgeRight(bool active)
	{
		HoleEdgeRight.SetActive(active);
		Element.HoleEdgeRight = active;
	}

	public void SetHoleSprite(Sprite sprite)
	{
		if (sprite == null)
		{
			Hole.SetActive(false);
		}
		else
		{
			Hole.SetActive(true);
			Hole.SetSprite(sprite);
		}

		// Stores the sprite name, or null when there is no sprite.
		Element.Hole = sprite ? sprite.name : null;
	}

	public void SetHolePosition(Vector2 position)
	{
		Hole.transform.localPosition = position;
		// Saved as "x y", e.g. (-0.28, 0.1) becomes "-0.28 0.1", which LoadFromXElement splits on
		// the space.
		Element.HolePosition = string.Format("{0} {1}", position.x, position.y);
	}

	public override bool IsTopDoor { get {return true;} set {} }
	
	public override void CreateElement()
	{
		base.CreateElement();
		Element.HoleEdgeLeft = false;
		Element.HoleEdgeRight = false;
		Element.HolePosition = "0 0";
	}
	
	public override void LoadFromXElement(DBDataBlock element)
	{
		base.LoadFromXElement(element);

		Sprite sprite = SpriteSearcher.SearchIn(Element.Hole, new System.Collections.Generic.List<Sprite>[] { new System.Collections.Generic.List<Sprite> { FullHoleSprite, SingleHoleSprite, RightHoleSprite, LeftHoleSprite } });

		SetHoleSprite(sprite);

		SetHoleEdgeLeft(Element.HoleEdgeLeft);

		SetHoleEdgeRight(Element.HoleEdgeRight);

		// Needs at least two space-separated numbers; fewer parts throw on indexing.
		string[] sPos = Element.HolePosition.Split(' ');
		SetHolePosition(new Vector2(float.Parse(sPos[0]), float.Parse(sPos[1])));
	}

	/// <summary>
	/// When a neighbour is also a top door, swaps that side's rotated collider for its unrotated
	/// twin in the same array slot, copying the active state of colliders[0]. It then destroys the
	/// rotated one and nulls the field, so the swap happens only once.
	/// </summary>
	public void UpdateColliders(bool lookingOnlyLeft, bool whenDigTopDoor = false)
	{
		MapController map = Singleton<MapController>.Instance;
		
		BlockController right = map.getBC(this.Position + Vector2.right);
		BlockController left = map.getBC(this.Position - Vector2.right);
		
		if (left != null && left.IsTopDoor)
		{
			if(leftCollider != null)
			{
				Collider2D[] newColliders = new Collider2D[colliders.Length];

				bool isActiveCollider = colliders[0].gameObject.activeInHierarchy;
				int j = 0;
				for (int i = 0; i < colliders.Length; i++)
				{
					if (colliders[i] != leftCollider)
					{
						newColliders[j] = colliders[i];
					}
					else
					{
						newColliders[j] = leftColliderWithoutRotation;
					}
					j++;
				}
				
				colliders = newColliders;
				leftColliderWithoutRotation.gameObject.SetActive(isActiveCollider);
				Destroy(leftCollider.gameObject);
				leftCollider = null;
			}
		}
		// This early return also skips reapplying the enabled state below.
		if(lookingOnlyLeft == true)
		{
			return;
		}

		if (right != null && right.IsTopDoor)
		{
			if (rightCollider != null)
			{
				Collider2D[] newColliders = new Collider2D[colliders.Length];
				int j = 0;

				bool isActiveCollider = colliders[0].gameObject.activeInHierarchy;
				for (int i = 0; i < colliders.Length; i++)
				{
					if (colliders[i] != rightCollider)
					{
						newColliders[j] = colliders[i];
					}
					else
					{
						newColliders[j] = rightColliderWithoutRotation;
					}
					j++;
				}
				rightColliderWithoutRotation.gameObject.SetActive(isActiveCollider);
				colliders = newColliders; 
				Destroy(rightCollider.gameObject);
				rightCollider = null;
			}
		}

		// Reapplies the remembered state so any swapped-in collider matches it.
		if (disabledColliders)
		{
			DisableCollider();
		}
		else
		{
			EnableCollider();
		}
	}
	
	/// <summary>
	/// Polls every 0.1 s until the object is more than 2 units below this block, e.g. under y -2
	/// for a block at y 0, then re-enables the colliders. There is no other exit.
	/// </summary>
	private IEnumerator UntilDropCheck (GameObject untilDropCheckItem)
	{
		while(true)
		{
			if (untilDropCheckItem.transform.position.y < this.transform.position.y - 2.0f)
			{
				EnableCollider();
				break;
			}
			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// The name is ignored; IsTopDoor is true for this class, so triggers always toggle.
	/// </summary>
	public void Triggered(string name)
	{
		if (this.IsTopDoor)
			DisableCollider();
	}
	
	public void Detriggered(string name)
	{
		if (this.IsTopDoor)
			EnableCollider();
	}
	
	public void DisableColliderUntilDrop(GameObject player)
	{
		DisableCollider();
		StartCoroutine(UntilDropCheck(player));
	}
	
	/// <summary>
	/// Only non-trigger colliders change, so trigger areas keep reporting.
	/// </summary>
	public void DisableCollider()
	{
		disabledColliders = true;

		foreach (Collider2D col in colliders)
		{
			if (!col.isTrigger)
			{
				col.enabled = false;
			}
		}
	}
	
	public void EnableCollider()
	{
		disabledColliders = false;

		foreach (Collider2D col in colliders)
		{
			if (!col.isTrigger)
			{
				col.enabled = true;
			}
		}
	}

	/// <summary>
	/// Refreshes the colliders, then shows an edge on each side that does not touch another top
	/// door, and picks the hole. Doors on both sides give FullHoleSprite at x -0.015, only left
	/// gives RightHoleSprite at 0.15, only right gives LeftHoleSprite at -0.28, and none gives
	/// SingleHoleSprite at -0.0806. The current local y is kept, and the z passed is dropped when
	/// the Vector3 converts to Vector2.
	/// </summary>
	public void SetHoleSprite()
	{
		MapController map = Singleton<MapController>.Instance;
		
		if (map != null)
		{
			BlockController right = map.getBC(this.Position + Vector2.right);
			BlockController left = map.getBC(this.Position - Vector2.right);

			UpdateColliders(false, false);

			// The bool test on a neighbour is false when there is no neighbour, so that side shows
			// its edge.
			SetHoleEdgeLeft(!(left && left.IsTopDoor));
			SetHoleEdgeRight(!(right && right.IsTopDoor));

			if (left && right && left.IsTopDoor && right.IsTopDoor)
			{
				SetHoleSprite(FullHoleSprite);
				SetHolePosition(new Vector3(fullHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
			}
			else if (left && left.IsTopDoor)
			{
				SetHoleSprite(RightHoleSprite);
				SetHolePosition(new Vector3(rightHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
			}
			else if (right && right.IsTopDoor)
			{
				SetHoleSprite(LeftHoleSprite);
				SetHolePosition(new Vector3(leftHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
			}
			else
			{
				SetHoleSprite(SingleHoleSprite);
				SetHolePosition(new Vector3(singleHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
			}
		}
	}
	
	/// <summary>
	/// Refreshes this door, then walks right and then left through consecutive top-door
	/// TopBlockControllers, stopping at the first other cell. For doors at x 3, 4 and 5, a call on
	/// 4 updates 4, 5 and 3.
	/// </summary>
	public void UpdateHoleSprite()
	{
		if (this.IsTopDoor)
		{
			MapController map = Singleton<MapController>.Instance;
			
			if (map != null)
			{
				SetHoleSprite();
				
				Vector2 FirstRightPosition = this.Position + Vector2.right;
				TopBlockController FirstRight = map.getBC(FirstRightPosition) as TopBlockController;
				while (FirstRight != null && FirstRight.IsTopDoor)
				{
					FirstRight.SetHoleSprite();
					
					FirstRightPosition = FirstRightPosition + Vector2.right;
					FirstRight = map.getBC(FirstRightPosition) as TopBlockController;
				}
				
				Vector2 FirstLeftPosition = this.Position - Vector2.right;
				TopBlockController FirstLeft = map.getBC(FirstLeftPosition) as TopBlockController;
				while (FirstLeft != null && FirstLeft.IsTopDoor)
				{
					FirstLeft.SetHoleSprite();
					
					FirstLeftPosition = FirstLeftPosition - Vector2.right;
					FirstLeft = map.getBC(FirstLeftPosition) as TopBlockController;
				}
			}
		}
	}
}
