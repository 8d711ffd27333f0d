/*
 * Component with no members; IngameTutorial holds one for the inventory arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryTutorialArrow : MonoBehaviour {
}
