/*
 * Pooled spawner for dust effects, reached through the static Instance set in Awake. SpawnDust
 * gets an object from GetDust, which reuses the first one that is inactive in the hierarchy or
 * instantiates Prefab and adds it to gos. The pool only ever grows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DustSpawner : MonoBehaviour
{
    public static DustSpawner Instance;
    public GameObject Prefab;
    public List<GameObject> gos = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    public void SpawnDust(Vector3 pos)
    {
        var dust = GetDust(); 
        dust.transform.position = pos;
        // The same fixed scale is applied to every dust, replacing the prefab's own scale.
        dust.transform.localScale = new Vector3(0.35f,0.35f, 0.2f);
        dust.SetActive(true);
    }

    GameObject GetDust()
    {
        GameObject go = null;
        foreach (var dust in gos)
        {
            if (!dust.activeInHierarchy)
            {
                go = dust;
                break;
            }
        }
        if (go == null)
        {
            go = Instantiate(Prefab);
            gos.Add(go);
            return go;
        }
        else
        {
            return go;
        }
    }
}
