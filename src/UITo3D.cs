using UnityEngine;

/// <summary>
/// A 2D marker (cross or arrow) kept over a world point; it hides itself after showTime.
/// </summary>
public class UITo3D : MonoBehaviour
{
    public float showTime = 1f;

    private Vector3 target;

    private float hideTime;

    public void ResetTarget(Vector3 worldPos)
    {
        target = worldPos;
        hideTime = Time.time + showTime;
        Follow();
    }

    void LateUpdate()
    {
        if (Time.time >= hideTime)
        {
            gameObject.SetActive(false);
            return;
        }
        Follow();
    }

    void Follow()
    {
        if (Camera.main == null || UICamera.currentCamera == null)
        {
            return;
        }
        Vector3 v = Camera.main.WorldToViewportPoint(target);
        Vector3 s = UICamera.currentCamera.ViewportToScreenPoint(v);
        transform.localPosition = new Vector3(s.x - Screen.width / 2f, s.y - Screen.height / 2f, 0);
    }
}
