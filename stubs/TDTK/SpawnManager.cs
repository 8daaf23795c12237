// Stand-in for the Tower Defense Toolkit's SpawnManager: the level's waves of creeps, started by call or by time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// One wave of the level, set in the inspector.
[Serializable]
public class Wave
{
    public GameObject[] creeps;         // creep prefabs, spawned in turn
    public int count = 1;               // creeps in the wave
    public float interval = 1f;         // seconds between two creeps
    public PathTD path;
    public float timeToNextWave = 30f;  // seconds from this wave's start to the next; 0 = only when called
}

public class SpawnManager : MonoBehaviour
{
    public delegate void WaveStartHandler(int waveID);

    // Raised at each wave start with the 1-based wave number.
    public static event WaveStartHandler onWaveStartSpawnE;

    public static SpawnManager spawnManager;

    public Wave[] waves;
    public GameObject[] AllSpawnButton;

    // 0 before the first wave, n once wave n has started.
    public int currentWave;

    // Set right before Spawn() to start the next wave before its time.
    public bool isClearForSpawning;

    private float waveStartTime;
    // Per started wave: the creeps spawned for it and whether all of them are out.
    private List<List<UnitCreep>> spawned = new List<List<UnitCreep>>();
    private List<bool> doneSpawning = new List<bool>();

    void Awake()
    {
        spawnManager = this;
    }

    void Update()
    {
        if (currentWave == 0 || GameControl.gameState == _GameState.Ended)
            return;

        if (currentWave < waves.Length)
        {
            float wait = waves[currentWave - 1].timeToNextWave;
            if (wait > 0 && Time.time - waveStartTime >= wait)
                StartNextWave();
        }
        else if (WaveCleared(waves.Length - 1) && GameControl.GetPlayerLife() > 0)
        {
            bool all = true;
            for (int i = 0; i < waves.Length; i++)
                all &= WaveCleared(i);
            if (all)
                GameControl.EndGame(true);
        }
    }

    // Starts the next wave if its time has come or isClearForSpawning is set; false when it did not.
    public static bool Spawn()
    {
        SpawnManager sm = spawnManager;
        if (sm.currentWave >= sm.waves.Length)
            return false;

        if (sm.currentWave > 0 && !sm.isClearForSpawning
            && Time.time - sm.waveStartTime < sm.waves[sm.currentWave - 1].timeToNextWave)
            return false;

        sm.StartNextWave();
        return true;
    }

    void StartNextWave()
    {
        isClearForSpawning = false;
        currentWave++;
        waveStartTime = Time.time;
        spawned.Add(new List<UnitCreep>());
        doneSpawning.Add(false);
        GameControl.gameState = _GameState.Started;

        StartCoroutine(SpawnWave(currentWave));

        if (onWaveStartSpawnE != null)
            onWaveStartSpawnE(currentWave);
    }

    IEnumerator SpawnWave(int waveNumber)
    {
        Wave wave = waves[waveNumber - 1];
        Transform start = wave.path.waypoints[0];

        for (int i = 0; i < wave.count; i++)
        {
            GameObject prefab = wave.creeps[i % wave.creeps.Length];
            GameObject obj = ObjectPoolManager.Spawn(prefab, start.position, start.rotation);
            UnitCreep creep = obj.GetComponent<UnitCreep>();
            creep.path = wave.path;
            creep.waveID = waveNumber;
            creep.Init();
            spawned[waveNumber - 1].Add(creep);

            if (i < wave.count - 1)
                yield return new WaitForSeconds(wave.interval);
        }
        doneSpawning[waveNumber - 1] = true;
    }

    // A wave is cleared once all its creeps are out and none of them is still walking for it
    // (a pooled creep that came back for a later wave carries that wave's id).
    bool WaveCleared(int index)
    {
        if (index >= doneSpawning.Count || !doneSpawning[index])
            return false;

        foreach (UnitCreep creep in spawned[index])
        {
            if (creep != null && creep.gameObject.activeInHierarchy && creep.waveID == index + 1)
                return false;
        }
        return true;
    }

    public bool CurrentWaveCleared()
    {
        if (currentWave == 0)
            return true;
        return WaveCleared(currentWave - 1);
    }

    public static int GetCurrentWaveID()
    {
        return spawnManager.currentWave;
    }

    public static int GetTotalWaveCount()
    {
        return spawnManager.waves.Length;
    }
}
