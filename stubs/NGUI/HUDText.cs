// Stand-in for the NGUI HUD Text add-on's HUDText: floating texts that stay a while, fade out and go.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    public class Entry
    {
        public string text;
        public Color color;
        public float stay;
        public float time;
    }

    /// <summary>Seconds an entry takes to fade out after its stay.</summary>
    public float fadeDuration = 1f;

    /// <summary>The texts shown now, oldest first; an entry's colour alpha falls as it fades.</summary>
    public List<Entry> entries = new List<Entry>();

    public void Add(object text, Color color, float stayDuration)
    {
        Entry e = new Entry();
        e.text = text == null ? "" : text.ToString();
        e.color = color;
        e.stay = stayDuration;
        e.time = Time.realtimeSinceStartup;
        entries.Add(e);
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            Entry e = entries[i];
            float fade = now - e.time - e.stay;
            if (fade >= fadeDuration)
                entries.RemoveAt(i);
            else if (fade > 0f)
                e.color.a = 1f - fade / fadeDuration;
        }
    }
}
