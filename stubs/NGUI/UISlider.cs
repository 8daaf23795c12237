// Stand-in for NGUI's UISlider: a bar showing a value 0..1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    float mValue = 1f;

    public float sliderValue
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp(value, 0f, 1f); }
    }
}
