/*
 * After a short wait, builds the tower with towerID on the buildPos platform and then upgrades it
 * for free to toLevel. Start runs as a coroutine: the platform's collider is switched off before
 * the build and switched back on only after the upgrade step.
 */
using UnityEngine;
using System.Collections;

public class AutoBuildTower : MonoBehaviour {

	public Transform buildPos;
	public float delay=3f;
	public int towerID=1;
	public int toLevel=4;
	
	private UnitTower tower;

	IEnumerator Start()
	{
		yield return null;
		buildPos.GetComponent<Collider>().enabled=false;
		yield return null;
		yield return new WaitForSeconds(delay);
		tower=(UnitTower)BuildManager.BuildTowerPointNBuildAuto(BuildManager.GetTower(towerID), buildPos.position, buildPos.GetComponent<PlatformTD>() );
		yield return new WaitForSeconds(1.1f);
		// The upgrade is skipped when toLevel is 1 or less, because the built tower is already at
		// its first level.
		if(toLevel>1)tower.UpgradeToSpecifyLevelFree(toLevel);
		buildPos.GetComponent<Collider>().enabled=true; 
	}

	void Update () {
	
	}
}
