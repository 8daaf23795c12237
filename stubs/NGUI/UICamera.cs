// Stand-in for NGUI's UICamera: the UI camera component and the input state NGUI keeps in statics.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The camera that draws the UI (set when a UICamera wakes).</summary>
    public static Camera currentCamera;

    /// <summary>The first UI camera that woke.</summary>
    public static Camera mainCamera;

    /// <summary>The UI object under the pointer, or null.</summary>
    public static GameObject hoveredObject;

    void Awake()
    {
        Camera cam = GetComponent<Camera>();
        if (mainCamera == null)
            mainCamera = cam;
        currentCamera = cam;
    }
}
