// Stand-in for the HUD Text add-on's UIFollowTarget (game-modified): keeps a 2D UI object over a 3D target.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;

    /// <summary>World offset added to the target's position.</summary>
    public Vector3 showOffset;

    /// <summary>The camera that sees the target; Camera.main when not set.</summary>
    public Camera gameCamera;

    /// <summary>Shows or hides the UI object that follows the target.</summary>
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

    /// <summary>Places itself, in pixels from the screen centre, over target.position + showOffset.</summary>
    void LateUpdate()
    {
        Camera cam = gameCamera != null ? gameCamera : Camera.main;
        if (target == null || !target.gameObject.activeInHierarchy || cam == null)
            return;
        Vector3 v = cam.WorldToViewportPoint(target.position + showOffset);
        transform.localPosition = new Vector3((v.x - 0.5f) * Screen.width, (v.y - 0.5f) * Screen.height, 0f);
    }
}
