// Stand-in for NGUI's UICheckbox: a toggle; a click flips it and tells its receiver the new state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    /// <summary>The state shown when the checkbox starts.</summary>
    public bool startsChecked = true;

    /// <summary>The check mark, shown while checked.</summary>
    public UISprite checkSprite;

    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    bool mChecked = true;

    /// <summary>Setting a new state shows it and sends functionName(newState) to eventReceiver.</summary>
    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (mChecked == value)
                return;
            Show(value);
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Start()
    {
        Show(startsChecked);
    }

    void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }

    void Show(bool state)
    {
        mChecked = state;
        if (checkSprite != null)
            checkSprite.enabled = state;
    }
}
