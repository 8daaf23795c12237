// Stand-in for the static sound-manager plug-in: keeps what it was asked to play and mute; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

public class SoundManager
{
    public static bool sfxMuted;
    public static bool musicMuted;
    /// <summary>
    /// Names of the clips played (not while SFX are muted), oldest first.
    /// </summary>
    public static List<string> playedSFX = new List<string>();
    /// <summary>
    /// The music playlist playing; null when stopped.
    /// </summary>
    public static string currentConnection;

    /// <summary>
    /// Nothing is loaded, so every clip counts as playing this many seconds (real time).
    /// </summary>
    public static float clipLength = 0.5f;

    static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    static Dictionary<string, float> cappedStart = new Dictionary<string, float>();

    public static AudioClip Load(string clipName)
    {
        AudioClip clip;
        if (!clips.TryGetValue(clipName, out clip) || clip == null)
        {
            clip = new AudioClip();
            clip.name = clipName;
            clips[clipName] = clip;
        }
        return clip;
    }

    public static void PlaySFX(AudioClip clip)
    {
        if (clip == null || sfxMuted)
            return;
        playedSFX.Add(clip.name);
    }

    /// <summary>
    /// Plays only when no clip of that id is still playing.
    /// </summary>
    public static void PlayCappedSFX(AudioClip clip, string cappedID)
    {
        float start;
        float now = Time.realtimeSinceStartup;
        if (cappedStart.TryGetValue(cappedID, out start) && start <= now && now < start + clipLength)
            return;
        if (clip == null || sfxMuted)
            return;
        cappedStart[cappedID] = now;
        PlaySFX(clip);
    }

    public static void PlayConnection(string name)
    {
        currentConnection = name;
    }

    public static void StopMusic()
    {
        currentConnection = null;
    }

    public static void MuteSFX(bool mute)
    {
        sfxMuted = mute;
    }

    public static void MuteMusic(bool mute)
    {
        musicMuted = mute;
    }
}
