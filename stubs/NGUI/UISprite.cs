// Stand-in for NGUI's UISprite: a widget showing one atlas sprite by name, optionally filled in part.
using UnityEngine;

public class UISprite : UIWidget
{
    public string spriteName = "";

    float mFillAmount = 1f;

    /// <summary>The shown part of the sprite, 0..1.</summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
    }
}
