// Stand-in for the HP bar widget UIFillProgressBar: a screen-space bar over an object, filled valueCurrent/valueMax.
using UnityEngine;

public class UIFillProgressBar : MonoBehaviour
{
    public Camera anchorCamera;
    public GameObject anchorObject;

    /// <summary>Pixel offset of the bar from the anchored object's screen point.</summary>
    public Vector2 anchorOffset = new Vector2(0.5f, 5f);

    /// <summary>True while the anchored object is in front of the camera and on screen.</summary>
    public bool visible;

    int mCurrent = 1;
    int mMax = 1;

    public int valueCurrent
    {
        get { return mCurrent; }
        set { mCurrent = value; ShowFill(); }
    }

    public int valueMax
    {
        get { return mMax; }
    }

    /// <summary>The filled part, 0..1.</summary>
    public float fill
    {
        get { return mMax > 0 ? Mathf.Clamp((float)mCurrent / mMax, 0f, 1f) : 0f; }
    }

    public void SetValueCurrent(int v)
    {
        valueCurrent = v;
    }

    public void SetValueMax(int v)
    {
        mMax = v;
        ShowFill();
    }

    /// <summary>The "bar" child's sprite shows the fill.</summary>
    void ShowFill()
    {
        Transform bar = transform.Find("bar");
        UISprite s = bar != null ? bar.GetComponent<UISprite>() : null;
        if (s != null)
            s.fillAmount = fill;
    }

    void LateUpdate()
    {
        if (anchorCamera == null || anchorObject == null)
        {
            visible = false;
            return;
        }
        Vector3 v = anchorCamera.WorldToViewportPoint(anchorObject.transform.position);
        visible = v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        transform.localPosition = new Vector3((v.x - 0.5f) * Screen.width + anchorOffset.x,
            (v.y - 0.5f) * Screen.height + anchorOffset.y, 0f);
    }
}
