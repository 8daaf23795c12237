// Stand-in for the iTween visual editor's iTweenEvent: a named tween set up in the inspector. Nothing
// moves; Play runs for `time` seconds of real time (an iTween component sits on the object meanwhile).
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
    public string tweenName = "";

    /// <summary>Seconds one play lasts.</summary>
    public float time = 1f;

    public bool playing;

    float mStart;

    public static iTweenEvent GetEvent(GameObject obj, string eventName)
    {
        foreach (iTweenEvent e in obj.GetComponents<iTweenEvent>())
        {
            if (e.tweenName == eventName)
                return e;
        }
        return null;
    }

    public void Play()
    {
        playing = true;
        mStart = Time.realtimeSinceStartup;
        if (GetComponent<iTween>() == null)
            gameObject.AddComponent<iTween>();
    }

    public void Stop()
    {
        playing = false;
        foreach (iTweenEvent e in GetComponents<iTweenEvent>())
        {
            if (e.playing)
                return;
        }
        iTween t = GetComponent<iTween>();
        if (t != null)
            Destroy(t);
    }

    void Update()
    {
        if (playing && Time.realtimeSinceStartup - mStart >= time)
            Stop();
    }
}
