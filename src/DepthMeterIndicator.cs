/*
 * Has no behavior; both Unity callbacks are empty.
 */
using UnityEngine;

public class DepthMeterIndicator : MonoBehaviour
{

	void Start ()
	{
	}
	
	void Update ()
	{
	
	}
}
