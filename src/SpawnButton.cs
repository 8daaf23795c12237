/*
 * Two clicks start a wave from this button. The first click selects it and shows its bg and Label
 * children, hiding those of every other spawn button. The second click forces spawning and, past
 * wave 1 in Standard mode, grants a random resource bonus.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable


public class SpawnButton : MonoBehaviour {
	
	public UISlider slider;
	public UILabel label;

	public GameObject spawnPointPrefab;
	private GameObject spawnPoint;
	
	[HideInInspector]
	public string spawnInfo;		//store number and type of monster spawn in this wave here
	
	[HideInInspector]
	public Vector3 targetSpawnPos;
	
	[HideInInspector]
	public bool selected=false;
	
	// Use this for initialization
	IEnumerator Start () {
		
		// The button stays hidden while DialogUIManager is showing, checked once per frame.
		gameObject.SetActive(false);
		
		while(DialogUIManager._instance.showing) {
			yield return null;
		}
		
		gameObject.SetActive(true);
	}
	
	void SetSpawnPoint() {
		
	}
	
	void OnEnable () {
		
	}
	
	void OnDisable () {
		// Clearing the selection here means a re-enabled button needs a fresh first click.
		selected=false;
		StopAllCoroutines();
	}
	
	IEnumerator AutoSpawnAfterDelay(float time) {
		yield return null;
		
		while(!SpawnManager.spawnManager.CurrentWaveCleared())  {
			yield return null;
		}
		
		// The wait starts only after the current wave is cleared.
		yield return new WaitForSeconds(30);
		
		//override spawning interval
		SpawnManager.spawnManager.isClearForSpawning=true;
		SpawnManager.Spawn();
	}
	
	void OnButtonClick() {
		
		// Clicks are ignored while time is slowed or paused.
		if(Time.timeScale<1f) {
			return;
		}
		
		if(CircularMenu._instance.mouseOverButtons) {
			return;
		}
		
		if(!selected) {
			
			//deactivate all other spawn button
			foreach(GameObject spawnBut in SpawnManager.spawnManager.AllSpawnButton) {
				spawnBut.GetComponent<SpawnButton>().selected=false;
				spawnBut.transform.Find("bg").gameObject.SetActive(false);
				spawnBut.transform.Find("Label").gameObject.SetActive(false);
			}
			
			selected=true;
			transform.Find("bg").gameObject.SetActive(true);
			transform.Find("Label").gameObject.SetActive(true);
			
		}
		else {
			
			SpawnManager.spawnManager.isClearForSpawning=true;
			
			if(SpawnManager.Spawn() && SpawnManager.spawnManager.currentWave>1 && GameControl.gameMode==_GameMode.Standard) 
			{
				// The integer Range excludes its upper bound, so this gives 5 to 10.
				int quantity = Random.Range(5, 11);
				GameControl.GainResource(quantity);
				
				NGUINotify._instance.AddNotify(ScreenSkillManager._instance.messageItems[35] +"+"+ quantity);
				
			}
			
			selected=false;
		}
	}
}
