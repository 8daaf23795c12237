/*
 * Runs one short cinematic camera at a time, aimed at a chosen unit. Awake and OnDestroy maintain
 * a static instance, and Start pre-pools one player camera. Each start method spawns a pooled
 * camera prefab, positions it on the target and plays its navigator. The shared processing flag
 * keeps a second start from running until ClosePlayerMovieCamera runs. Close is called from Update
 * when the target becomes inactive or abnormal, and it unspawns the camera and the optional title
 * object.
 */
using UnityEngine;

public class DynamicMovieCameraManager : MonoBehaviour {
	
	public GameObject DynamicPlayerCameraPrefab;
	public GameObject DynamicBossCameraPrefab;
	
	[HideInInspector]
	public GameObject movieTitleObj;
	
	GameObject dPlayerCameraObj;
	
	public static DynamicMovieCameraManager _instance;
	DynamicMovieCamera movieCam;
	
	Unit target;
	
	[HideInInspector]
	public bool processing;
	
	float lastTimeScale = 1f;
	
	void Awake(){
		// The last instance to run Awake becomes the static instance, which the other scripts
		// reach through _instance.
		_instance = this;
	}
	
	void OnDestroy(){
		_instance = null;
	}
	
	void Start () {
		// Pre-creates one pooled copy of the player camera prefab before any start call spawns it.
		ObjectPoolManager.New(DynamicPlayerCameraPrefab, 1);
	}
	
	void Update(){
		if(processing && target){
			// While a camera runs, it closes as soon as the target is deactivated in the hierarchy
			// or reports an abnormal state.
			if(!target.gameObject.activeInHierarchy || target.InUnNormalState()){
				ClosePlayerMovieCamera();
			}
		}
	}
	
	public bool StartPlayerMovieCamera(Unit targetUnit, bool setParent = false, float chance = 1f, GameObject titlePrefab = null){
		// A call made while a camera is running returns false and changes nothing.
		if(processing){
			return false;
		}
		
		// Random.Range over floats can return 0 or 1, so a chance of 1 always passes. With a
		// chance of 0.3, the call proceeds only when the roll is 0.3 or lower.
		if(Random.Range(0f, 1f) > chance){
			return false;
		}
		
		processing = true;
		
		// Clears and deactivates the circle menu. Close does not reactivate it.
		GameCircleMenu._instance.ClearAllButtons();
		GameCircleMenu._instance.menu.menuIsActive = false;
		
		target = targetUnit;
		lastTimeScale = Time.timeScale;
		
		dPlayerCameraObj = ObjectPoolManager.Spawn(DynamicPlayerCameraPrefab, Vector3.zero, Quaternion.identity);
		
		if(titlePrefab != null){
			movieTitleObj = ObjectPoolManager.Spawn(titlePrefab, Vector3.zero, Quaternion.identity);
		}
		
		if(setParent){
			// When parented, the camera follows the unit and starts at the unit's origin.
			dPlayerCameraObj.transform.parent = targetUnit.transform;
			dPlayerCameraObj.transform.localPosition = Vector3.zero;
		}
		else{
			// Copies the target's world position once, so the camera does not follow the unit
			// afterwards.
			dPlayerCameraObj.transform.localPosition = targetUnit.transform.position;
		}
		
		dPlayerCameraObj.transform.localEulerAngles = Vector3.zero;
		
		movieCam = dPlayerCameraObj.GetComponent<DynamicMovieCamera>();
		movieCam.naviRoot.lookTarget = targetUnit.transform;
		movieCam.naviRoot.Play();
		
		return true;
	}
	 
	public bool StartBossMovieCamera(Unit targetUnit, bool setParent = false, float chance = 1f, GameObject titlePrefab = null){
		// Refuses while time is slowed, for example at a timeScale of 0.5. Otherwise it forces
		// timeScale back to 1.
		if(processing || Time.timeScale < 1f){
			return false;
		}
		
		if(Random.Range(0f, 1f) > chance){
			return false;
		}
		
		processing = true;
		
		Time.timeScale = 1f;

		GameCircleMenu._instance.ClearAllButtons();
		GameCircleMenu._instance.menu.menuIsActive = false;
		
		target = targetUnit;
		// This line runs after timeScale was forced to 1, so it always stores 1.
		lastTimeScale = Time.timeScale;
		
		dPlayerCameraObj = ObjectPoolManager.Spawn(DynamicBossCameraPrefab, Vector3.zero, Quaternion.identity);
		
		if(titlePrefab != null){
			movieTitleObj = ObjectPoolManager.Spawn(titlePrefab, Vector3.zero, Quaternion.identity);
		}
		
		if(setParent){
			dPlayerCameraObj.transform.parent = targetUnit.transform;
			dPlayerCameraObj.transform.localPosition = Vector3.zero;
		}
		else{
			dPlayerCameraObj.transform.localPosition = targetUnit.transform.position;
		}
		
		dPlayerCameraObj.transform.localEulerAngles = Vector3.zero;
		
		movieCam = dPlayerCameraObj.GetComponent<DynamicMovieCamera>();
		movieCam.naviRoot.lookTarget = targetUnit.transform;
		movieCam.naviRoot.Play();
		
		return true;
	}
	
	/// <summary>
	/// Unlike the other boss overload, this one has no chance roll and no timeScale check, and it
	/// configures path timing.
	/// </summary>
	public bool StartBossMovieCamera(Unit targetUnit, bool setParent = false, GameObject titlePrefab = null, float dur = 2.5f, float effectDelay = 0.3f, float effectLen = 0.1f, float effectPeek = 5f){
		if(processing){
			return false;
		}
		
		processing = true;
		
		Time.timeScale = 1f;
		
		GameCircleMenu._instance.ClearAllButtons();
		GameCircleMenu._instance.menu.menuIsActive = false;
		
		target = targetUnit;
		lastTimeScale = Time.timeScale;
		
		dPlayerCameraObj = ObjectPoolManager.Spawn(DynamicBossCameraPrefab, Vector3.zero, Quaternion.identity);
		
		if(titlePrefab != null){
			movieTitleObj = ObjectPoolManager.Spawn(titlePrefab, Vector3.zero, Quaternion.identity);
		}
		
		if(setParent){
			dPlayerCameraObj.transform.parent = targetUnit.transform;
			dPlayerCameraObj.transform.localPosition = Vector3.zero;
		}
		else{
			dPlayerCameraObj.transform.localPosition = targetUnit.transform.position;
		}
		
		dPlayerCameraObj.transform.localEulerAngles = Vector3.zero;
		
		movieCam = dPlayerCameraObj.GetComponent<DynamicMovieCamera>();
		movieCam.naviRoot.lookTarget = targetUnit.transform;
		// Timing values go to the first ORPathConfig in the camera's children. The path handed to
		// the navigator is then picked separately from pathGroup.
		ORPathConfig path = dPlayerCameraObj.GetComponentInChildren<ORPathConfig>();
		if(path){
			path.duration = dur;
			path.effectDelay = effectDelay;
			path.effectLength = effectLen;
			path.effectPeek = effectPeek;
			
			// The integer Random.Range excludes its upper bound, so a pathGroup of length 3 yields
			// 0, 1 or 2.
			int pathIndex = Random.Range(0, movieCam.pathGroup.Length);
			movieCam.naviRoot.SetConfigedPath(movieCam.pathGroup[pathIndex].gameObject.GetComponent<ORPathConfig>());
		}
		movieCam.naviRoot.Play();
		
		return true;
	}
	
	public void ClosePlayerMovieCamera(){
		// Clearing the flag first allows the next start call to proceed.
		processing = false;
		
		GameMainUI2._instance.ForceSpeedToNormal();
		
		// Unity's object checks skip objects that were never spawned or were already destroyed.
		if(dPlayerCameraObj)
			ObjectPoolManager.Unspawn(dPlayerCameraObj);
		
		if(movieTitleObj)
			ObjectPoolManager.Unspawn(movieTitleObj);
	}
}
