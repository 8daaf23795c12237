// Stand-in for the camera-path plug-in's ORNavigation: Play moves `target` along the configured path over
// its duration, turned to `lookTarget`, and sends OnNavigationStart, OnCuePoint and OnNavigationEnd
// upwards from its GameObject.
using UnityEngine;

public class ORNavigation : MonoBehaviour
{
    public Transform target;
    public Transform lookTarget;

    /// <summary>The path to follow: its ORPathConfig (the ORPath is on the same GameObject).</summary>
    public ORPathConfig pathConfig;

    public bool playing;

    float elapsed;
    int nextCue;

    public void SetConfigedPath(ORPathConfig config)
    {
        pathConfig = config;
    }

    public void Play()
    {
        playing = true;
        elapsed = 0f;
        nextCue = 0;
        SendMessageUpwards("OnNavigationStart", this, SendMessageOptions.DontRequireReceiver);
        Move(0f);
    }

    void Update()
    {
        if (!playing)
            return;
        elapsed += Time.deltaTime;
        float f = pathConfig.duration > 0f ? Mathf.Clamp(elapsed / pathConfig.duration, 0f, 1f) : 1f;
        Move(f);
        ORPath path = pathConfig.GetComponent<ORPath>();
        while (playing && path.cuePoints != null && nextCue < path.cuePoints.Length && f >= path.cuePoints[nextCue])
        {
            ORCuePointParams cue = new ORCuePointParams();
            cue.cuePointIndex = nextCue;
            nextCue++;
            SendMessageUpwards("OnCuePoint", cue, SendMessageOptions.DontRequireReceiver);
        }
        if (playing && f >= 1f)
        {
            playing = false;
            SendMessageUpwards("OnNavigationEnd", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Move(float f)
    {
        if (target == null || pathConfig == null)
            return;
        target.position = pathConfig.GetComponent<ORPath>().GetPoint(f);
        if (lookTarget != null)
            target.LookAt(lookTarget);
    }
}
