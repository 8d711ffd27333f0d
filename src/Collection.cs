using UnityEngine;

/// <summary>
/// A collection (achievement group) of items; items name it in ItemBehaviour.AchievmentGroup.
/// </summary>
public class Collection : MonoBehaviour {
    public string collectionName;
}
