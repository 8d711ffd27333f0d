/*
 * Drives the look of a moving block. Outside callers set its rotation, horizontal scale, slide
 * offset and which border pieces show, while Awake records MoveBlock's starting x and schedules
 * one dust spawn. OnForceDestroy re-enables the borders of an empty block at this position and has
 * the map refresh its neighbours.
 */
using UnityEngine;

public class MoveBlockBehaviour : MonoBehaviour 
{
	public GameObject MoveBlock;
	
	public Sprite FullSprite;
	public Sprite HalfSprite;
	public Sprite NullSprite;
	public Sprite[] FillerSprites;
	
	public SpriteRenderer AntiCutoffT;
	public SpriteRenderer AntiCutoffB;
	public GameObject BorderEndT;
	public GameObject BorderEndB;
	
	public GameObject InnerLeftTopBorder;
	public GameObject InnerLeftBottomBorder;
	
	public GameObject dustAnimation;
	
	private float startX;

	public float dustDelay = 1f;
	
	void Awake()
	{
		startX = MoveBlock.transform.localPosition.x;
		// Invoke finds ShowDust by name, so renaming that method silently stops the dust.
		Invoke ("ShowDust", dustDelay);
	}
	
	/// <summary>
	/// The angle is written into the quaternion's z component, not as Euler degrees. The
	/// anti-cutoff and inner border pieces get the negated value.
	/// </summary>
	public void SetRotation(float angle)
	{
		var r = transform.localRotation;
		r.z = angle;
		transform.localRotation = r;
		
		r.z = -angle;
		AntiCutoffB.transform.localRotation = r;
		AntiCutoffT.transform.localRotation = r;
		InnerLeftTopBorder.transform.localRotation = r;
		InnerLeftBottomBorder.transform.localRotation = r;
	}
	
	public void SetScaleX(float scale)
	{
		var s = transform.localScale;
		s.x = scale;
		transform.localScale = s;
		
		// These pieces receive this transform's whole scale vector, y and z included.
		AntiCutoffB.transform.localScale = s;
		AntiCutoffT.transform.localScale = s;
	}
	
	public void SetMoveBlockValue(float value)
	{
		var v = MoveBlock.transform.localPosition;
		// The value is an offset from the x recorded in Awake: a start of 0.2 and a value of 0.5
		// give 0.7.
		v.x = value + startX;
		MoveBlock.transform.localPosition = v;
	}
	
	public void SetAntiCutoffTop()
	{
		BorderEndT.SetActive(true);
	}
	
	public void SetAntiCutoffBottom()
	{
		BorderEndB.SetActive(true);
	}
	
	public void SetLeftTopInnerBorder()
	{
		InnerLeftTopBorder.SetActive(true);
	}
	
	public void SetLeftBottomInnerBorder()
	{
		InnerLeftBottomBorder.SetActive(true);
	}
	
	/// <summary>
	/// Reuses the bottom border for a top-left corner by zeroing its rotation and negating its
	/// scale on all three axes. A second call negates it back.
	/// </summary>
	public void SetTopLeftInnerBorder()
	{
		InnerLeftBottomBorder.SetActive(true);
		InnerLeftBottomBorder.transform.localRotation = Quaternion.Euler(Vector3.zero);
		InnerLeftBottomBorder.transform.localScale = -InnerLeftBottomBorder.transform.localScale;
	}
	
	public void SetTopRightInnerBorder()
	{
		InnerLeftTopBorder.SetActive(true);
		InnerLeftTopBorder.transform.localRotation = Quaternion.Euler(Vector3.zero);
		InnerLeftTopBorder.transform.localScale = -InnerLeftTopBorder.transform.localScale;
	}
	
	private void ShowDust ()
	{
		if (dustAnimation != null) 
		{
			GameObject dust = Instantiate (dustAnimation, transform.position, Quaternion.identity);
			dust.SetActive (true);
		}
	}
	
	public void OnForceDestroy()
	{
		ToggleEmptyBlockBorders(true);
		Singleton<MapController>.Instance.UpdateNeighbourBlocks(transform.position);
	}
	
	public void ToggleEmptyBlockBorders(bool enable)
	{
		// The block found here is cast to EmptyBlockController whenever it reports IsEmpty.
		var bc = Singleton<MapController>.Instance.getBC(transform.position);
		if (bc != null && bc.IsEmpty)
		{
			((EmptyBlockController)bc).ToggleBorders(enable);
		}
	}
}
