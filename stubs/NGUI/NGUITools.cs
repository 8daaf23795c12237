// Stand-in for NGUITools: AddChild, the helper that instantiates a prefab under a parent.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A clone of prefab under parent, at its origin with unit scale and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}
