/*
 * Plays a boss introduction when the creep is enabled. The coroutine waits delay seconds, then
 * plays showAnim, waits animOffset seconds, hides the discovery info and starts the boss movie
 * camera. Two seconds later it shows the boss UI. Disabling the object stops the sequence partway.
 */
using UnityEngine;
using System.Collections;

public class BossShowCamera : MonoBehaviour {

	private UnitCreep host;
	
	public  GameObject titlePrefab;
	
	public float delay=1f;
	
	public string showAnim="attack";
	public float animOffset=0.3f;
	public float duration=2.5f;
	public float effectDelay=0.3f;
	public float effectLen=0.1f;
	public float effectPeek=5f;
    
	void Awake () {
		host=GetComponent<UnitCreep>();
	}
	
	void OnEnable () {
		StartCoroutine("StartCamera");
	}
	
	void OnDisable(){
		StopAllCoroutines();
	}
	
	IEnumerator StartCamera(){
		yield return new WaitForSeconds(delay);
		// Layer 100 puts the show animation above the creep's other animations during the
		// crossfade.
		host.GetComponent<Animation>()[showAnim].layer = 100;
		host.GetComponent<Animation>().CrossFade(showAnim);
		yield return new WaitForSeconds(animOffset);
		DiscoveryUI._instance.ForceHideInfo();
		DynamicMovieCameraManager._instance.StartBossMovieCamera(host,true,titlePrefab,duration,effectDelay,effectLen,effectPeek);
		
		yield return new WaitForSeconds(2f);
		GameMainUI2._instance.ShowBoss();
	}
}
