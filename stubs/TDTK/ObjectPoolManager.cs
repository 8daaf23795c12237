// Stand-in for the Tower Defense Toolkit's ObjectPoolManager: per-prefab pools of instances, spawned by activating and unspawned by deactivating.
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager
{
    private class Pool
    {
        public GameObject prefab;
        public List<GameObject> instances = new List<GameObject>();
    }

    private static List<Pool> pools = new List<Pool>();

    private static Pool GetPool(GameObject prefab)
    {
        // Pools of a world that was torn down are dropped.
        pools.RemoveAll(delegate(Pool p) { return p.prefab == null; });
        foreach (Pool p in pools)
        {
            if (ReferenceEquals(p.prefab, prefab))
                return p;
        }
        Pool pool = new Pool();
        pool.prefab = prefab;
        pools.Add(pool);
        return pool;
    }

    private static GameObject Create(Pool pool, Vector3 pos, Quaternion rot)
    {
        GameObject obj = (GameObject)Object.Instantiate(pool.prefab, pos, rot);
        obj.SetActive(false);
        pool.instances.Add(obj);
        return obj;
    }

    public static void New(GameObject prefab, int count)
    {
        New(prefab, count, true);
    }

    public static void New(GameObject prefab, int count, bool flag)
    {
        if (prefab == null)
            return;
        Pool pool = GetPool(prefab);
        for (int i = 0; i < count; i++)
            Create(pool, Vector3.zero, Quaternion.identity);
    }

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    // The first inactive instance (or a new one) is placed at the pose, then activated so its OnEnable runs there.
    public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        Pool pool = GetPool(prefab);
        pool.instances.RemoveAll(delegate(GameObject g) { return g == null; });

        GameObject obj = null;
        foreach (GameObject g in pool.instances)
        {
            if (!g.activeSelf)
            {
                obj = g;
                break;
            }
        }
        if (obj == null)
            obj = Create(pool, pos, rot);

        obj.transform.position = pos;
        obj.transform.rotation = rot;
        obj.SetActive(true);
        return obj;
    }

    public static void Unspawn(GameObject obj)
    {
        if (obj != null)
            obj.SetActive(false);
    }
}
