/*
 * Spawns a copy of the bird prefab right away and then after every random wait, for as long as the
 * component is active. Each copy gets a random BirdAnimationEntry for its path and facing, and a
 * random Animator state name from animsBird. Entries flagged isUnderTitle are moved under
 * underTitleTransform, given sorting order 1 and scaled to 0.8 of their scale. The others stay
 * under the spawner and are scaled to 1.2. Awake publishes the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bird animation entry.
/// </summary>
[System.Serializable]
public class BirdAnimationEntry
{
    public string anim;
    public bool animFlip;
    public bool isUnderTitle;
}
/// <summary>
/// Bird spawner.
/// </summary>
public class BirdSpawner : MonoBehaviour {

    /// <summary>
    /// The instance.
    /// </summary>
    public static BirdSpawner Instance;

    /// <summary>
    /// The bird.
    /// </summary>
    public GameObject bird;

    /// <summary>
    /// The current birds.
    /// </summary>
    public RectTransform[] currentBirds;

    /// <summary>
    /// The birds animations entries.
    /// </summary>
    public BirdAnimationEntry[] entries;
    /// <summary>
    /// The anims bird.
    /// </summary>
    public string[] animsBird;
    /// <summary>
    /// The under title transform.
    /// </summary>
    public Transform underTitleTransform;

    /// <summary>
    /// Awake this instance.
    /// </summary>
	void Awake () {
	    Instance = this;
	}
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        StartCoroutine(SpawnEnumerator());
    }
    /// <summary>
    /// Spawns the enumerator.
    /// </summary>
    /// <returns>The enumerator.</returns>
    IEnumerator SpawnEnumerator()
    {
        while (true)
        {
            SpawnBird();
            // Integer Random.Range excludes its maximum, so the wait is a whole number of seconds
            // from 3 to 7.
            yield return new WaitForSeconds((float)Random.Range(3, 8));
        }
    }
    /// <summary>
    /// Spawns the bird.
    /// </summary>
    void SpawnBird()
    {
        var birdObj = Instantiate<GameObject>(bird.gameObject);
        birdObj.transform.SetParent(gameObject.transform);
        // Local scale is copied from the prefab after SetParent, because reparenting keeps the
        // world scale and would otherwise alter the local scale.
        birdObj.transform.localScale = bird.transform.localScale;
        // entries and animsBird must not be empty, or the indexing below throws.
        int nAnim = Random.Range(0, entries.Length);
        birdObj.GetComponent<BirdController>().SetAnim(entries[nAnim].animFlip, entries[nAnim].anim, animsBird[Random.Range(0, animsBird.Length)]);
        if (entries[nAnim].isUnderTitle)
        {
            birdObj.transform.SetParent(underTitleTransform);
            birdObj.GetComponent<BirdController>().EnableImageAnim();
            Vector3 scale = birdObj.transform.localScale;
            // The 0.8 and 1.2 factors multiply the current local scale, so a prefab scale of 1
            // gives 0.8 under the title and 1.2 elsewhere.
            scale *= 0.8f;
            birdObj.transform.localScale = scale;
        }
        else
        {
            Vector3 scale = birdObj.transform.localScale;
            scale *= 1.2f;
            birdObj.transform.localScale = scale;
        }
        
    }
    /// <summary>
    /// Sets the active quest colliders.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    public void SetActiveQuestColliders(bool active)
    {
    }        
}
