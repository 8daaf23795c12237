/*
 * Paints blood decals at world points and keeps only the newest maxDecals. PaintRandom picks a
 * scale from 0.5 to 1 and a prefab, and PaintOnce places the decal and drops the oldest.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leaves blood decals on the ground; the oldest goes once more than maxDecals are painted.
/// </summary>
public class PaintGroundTool : MonoBehaviour
{
    public static PaintGroundTool _instance;

    public GameObject[] decalPrefabs;

    public int maxDecals = 30;

    public List<GameObject> decals = new List<GameObject>();

    void Awake()
    {
        _instance = this;
    }

    public void PaintRandom(Vector3 pos)
    {
        PaintOnce(pos, Random.Range(0.5f, 1f), Random.Range(0, decalPrefabs.Length));
    }

    public void PaintOnce(Vector3 pos, float size, int index)
    {
        GameObject decal;
        if (index < decalPrefabs.Length)
        {
            decal = (GameObject)Instantiate(decalPrefabs[index]);
        }
        else
        {
            decal = new GameObject("Blood");
        }
        decal.transform.position = pos;
        decal.transform.localScale = new Vector3(size, size, size);
        decals.Add(decal);
        // One removal per call keeps the list at the cap: with maxDecals 30, the 31st paint
        // destroys decals[0].
        if (decals.Count > maxDecals)
        {
            Destroy(decals[0]);
            decals.RemoveAt(0);
        }
    }
}
