/*
 * Per-wave spawn settings that UnitHeroTower reads, where unitLevelPrefab is indexed by upgrade
 * level, plus a component that holds a list of them.
 */
using UnityEngine;

[System.Serializable]
public class UnitSpawnWave
{
	public string waveName = string.Empty;

	public GameObject[] unitLevelPrefab;
	
	public bool SpawnNow;
	public bool SpawnOneByOne;
	public int spawnNumber;
	public float spawnUnitInterval = 1f;

	public Transform spawnPos;
	public Transform rallyPos;
	
	public float randomRange = 1f;
}

public class UnitPreSpawnManager : MonoBehaviour
{	
	[SerializeField]
	public UnitSpawnWave[] waves;

}
