// Stand-in for NGUI's UITweener: plays (while enabled) over `duration` seconds of real time, then
// disables itself and sends callWhenFinished(this) to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float mElapsed;
    float mLastTime = -1f;

    void OnEnable()
    {
        // A finished tween that is enabled again plays again.
        if (mElapsed >= duration)
            mElapsed = 0f;
        mLastTime = Time.realtimeSinceStartup;
    }

    /// <summary>Back to the start value; plays from there while enabled.</summary>
    public void Reset()
    {
        mElapsed = 0f;
        mLastTime = Time.realtimeSinceStartup;
        OnUpdate(0f);
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        mElapsed += now - mLastTime;
        mLastTime = now;
        if (mElapsed < duration)
        {
            OnUpdate(duration > 0f ? mElapsed / duration : 1f);
            return;
        }
        mElapsed = duration;
        OnUpdate(1f);
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Applies the tween at factor 0..1.</summary>
    protected abstract void OnUpdate(float factor);
}
