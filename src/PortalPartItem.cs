/*
 * An ItemBehaviour subclass that adds only an empty constructor.
 */
using UnityEngine;


public class PortalPartItem : ItemBehaviour
{
	public PortalPartItem()
	{
	}
}
