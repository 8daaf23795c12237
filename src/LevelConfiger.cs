using UnityEngine;

/// <summary>
/// Settings of one battle scene: the HUD text prefab, random speech lines and the tower locks
/// (1 = locked; index 0 gates building, higher indexes gate upgrades).
/// </summary>
public class LevelConfiger : MonoBehaviour
{
    public static LevelConfiger _instance;

    public GameObject hudTextPrefab;

    public string[] creepRandomSpeech;

    public string[] heroRandomSpeech;

    public int[] ArrowLock;

    public int[] PaoLock;

    public int[] MagicLock;

    public int[] BarrackLock;

    void Awake()
    {
        _instance = this;
    }
}
