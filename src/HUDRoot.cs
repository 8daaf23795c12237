/*
 * Exposes this object's GameObject through a static field set in Awake.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
    public static GameObject go;

    void Awake ()
    {
        go = gameObject;
    }
}
