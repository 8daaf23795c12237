// Stand-in for the camera-path plug-in's ORCuePointParams: sent with OnCuePoint.
public class ORCuePointParams
{
    /// <summary>Index of the cue point reached, in ORPath.cuePoints order.</summary>
    public int cuePointIndex;
}
