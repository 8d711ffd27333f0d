using Assets.Scripts;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;


/// <summary>
/// Portal-part item type, with behaviour inherited unchanged from ItemBehaviour.
/// </summary>
public class PortalPartItem : ItemBehaviour
{
	public PortalPartItem()
	{
	}
}
