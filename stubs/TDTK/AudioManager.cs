// Stand-in for the Tower Defense Toolkit's AudioManager: one-shot sounds at a position and the SFX volume (nothing is heard).
using System.Collections.Generic;
using UnityEngine;

public class AudioManager
{
    // What was played (while the SFX volume is above 0), oldest first.
    public static List<AudioClip> played = new List<AudioClip>();
    public static float sfxVolume = 1f;

    public static void PlaySound(AudioClip clip, Vector3 pos)
    {
        if (clip == null || sfxVolume <= 0)
            return;
        played.Add(clip);
    }

    public static void SetSFXVolume(float volume)
    {
        sfxVolume = volume;
    }
}
