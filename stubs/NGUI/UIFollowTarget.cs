// Stand-in for the HUD Text add-on's UIFollowTarget (game-modified): keeps a 2D UI object over a 3D target.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;

    /// <summary>World offset added to the target's position.</summary>
    public Vector3 showOffset;

    /// <summary>The camera that sees the target; Camera.main when not set.</summary>
    public Camera gameCamera;

    /// <summary>False until SetVisible(true), and while the target is gone or behind the camera.</summary>
    public bool isVisible;

    bool mWanted;

    public void SetVisible(bool visible)
    {
        mWanted = visible;
        isVisible = visible;
    }

    /// <summary>Places itself, in pixels from the screen centre, over target.position + showOffset.</summary>
    void LateUpdate()
    {
        Camera cam = gameCamera != null ? gameCamera : Camera.main;
        if (target == null || !target.gameObject.activeInHierarchy)
        {
            isVisible = false;
            return;
        }
        if (cam == null)
            return;
        Vector3 v = cam.WorldToViewportPoint(target.position + showOffset);
        isVisible = mWanted && v.z > 0f;
        transform.localPosition = new Vector3((v.x - 0.5f) * Screen.width, (v.y - 0.5f) * Screen.height, 0f);
    }
}
