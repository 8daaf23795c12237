// Stand-in for the Standard Assets MouseOrbit script (customised): keeps its camera at `distance` from
// the target, at orbit angles x (around the vertical) and y (elevation).
using UnityEngine;

public class MouseOrbit : MonoBehaviour
{
    public Transform target;
    public float distance = 30f;
    public float nearLimit = 10f;
    public float farLimit = 60f;
    public float yMinLimit = 10f;
    public float yMaxLimit = 80f;
    public float x;
    public float y = 45f;

    // The pose last applied: the camera is only moved again when something changed, so that other
    // scripts (cinematics, shakes) may move it meanwhile.
    float lastX = float.NaN, lastY, lastDistance;
    Vector3 lastTarget;

    /// <summary>Sets the distance; the limits apply at the next ClampCamera or frame.</summary>
    public void SetCameraDis(float d)
    {
        distance = d;
    }

    /// <summary>Moves the camera away (positive) or closer (negative), within the limits.</summary>
    public void SetCameraDisDelta(float delta)
    {
        distance = Mathf.Clamp(distance + delta, nearLimit, farLimit);
    }

    /// <summary>Applies the limits and places the camera now.</summary>
    public void ClampCamera()
    {
        Clamp();
        Apply();
    }

    void LateUpdate()
    {
        Clamp();
        if (target == null)
            return;
        if (x != lastX || y != lastY || distance != lastDistance || target.position != lastTarget)
            Apply();
    }

    void Clamp()
    {
        distance = Mathf.Clamp(distance, nearLimit, farLimit);
        y = Mathf.Clamp(y, yMinLimit, yMaxLimit);
    }

    void Apply()
    {
        if (target == null)
            return;
        Quaternion rotation = Quaternion.Euler(y, x, 0f);
        transform.rotation = rotation;
        transform.position = target.position + rotation * new Vector3(0f, 0f, -distance);
        lastX = x;
        lastY = y;
        lastDistance = distance;
        lastTarget = target.position;
    }
}
