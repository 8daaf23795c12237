/*
 * Runs the main camera along an ORNavigation path as a cinematic sequence. Awake saves the
 * camera's pose and culling mask, enabling hands the camera to the navigator, the start callback
 * hides UI and overlay rendering, cue points change game speed, and disabling restores the saved
 * pose, mask and overlay camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicMovieCamera : MonoBehaviour {
	
	public ORNavigation naviRoot;

	
	public ORPath[] pathGroup;
	
	
	private int currentIndex = 0;
	
	public Texture blank;
	
	private Camera mainC;
	
	private Camera overLC;
	
	private List<int> pids = new List<int>();
	
	private Vector3 initPos;
	
	private Quaternion initRot;
	
	private int lastID = -1;
	
	private int initMask;
	
	public AudioClip windA;
	
	void Awake(){
		
		this.initPos = Camera.main.transform.position;
		
		this.initRot = Camera.main.transform.rotation;
		
		mainC = Camera.main;
		
		initMask = Camera.main.cullingMask;
	}
	

	
	void OnEnable(){
		naviRoot.target = mainC.transform;
	}
	
	void OnDisable(){
		
		naviRoot.target = null;
		
		if(mainC){
			mainC.transform.position = initPos;
			
			mainC.transform.rotation = initRot;
			
			mainC.cullingMask = initMask;
		}
		
		if(overLC){
			overLC.enabled = true;
		}
	}
	
	
	/// <summary>
	/// Returns each index of pathGroup exactly once in random order by repeatedly taking a random
	/// element out of the remaining pool; for three paths it might give 2, 0, 1.
	/// </summary>
	public List<int> GetRandomNumber(){
		
		List<int> numberSet = new List<int>(pathGroup.Length);
		
		List<int> retNumberSet = new List<int>(pathGroup.Length);
		
		System.Random rn = new System.Random();
		
		for(int i=0;i<numberSet.Capacity;i++){
			numberSet.Add(i);
		}
		
		int _index = 0;
		
		for(int i=0;i<retNumberSet.Capacity;i++){
			_index = rn.Next(0,numberSet.Count);
			
			retNumberSet.Add(numberSet[_index]);
			
			numberSet.RemoveAt(_index);
		}
		
		return retNumberSet;
		
		
	}
	
	public void OnNavigationStart(ORNavigation navigation){
		SoundManager.PlaySFX(windA);
		// Saved again here so OnDisable restores the pose from when this run started, not the one
		// from Awake.
		initPos = Camera.main.transform.position;
		
		initRot = Camera.main.transform.rotation;
		
		initMask = mainC.cullingMask;
		
		// Renders every layer except the misc, overlay, UI overlay and NGUI layers; the next line
		// adds back layer 0 (bit value 1).
		mainC.cullingMask = ~((1 << LayerManager.LayerMisc()) | ( 1 << LayerManager.LayerOverlay()) |
							  (1 << LayerManager.LayerMiscUIOverlay()) | (1 << LayerManager.LayerNGUI()));
		mainC.cullingMask = (mainC.cullingMask) | (1);
		
		UICamera.currentCamera.enabled = false;
		
		if(!overLC){
			overLC = mainC.transform.Find("OverlayCamera").GetComponent<Camera>();
		}
		
		overLC.enabled = false;
	}
	
	public void OnNavigationEnd(ORNavigation navigation){
		UICamera.currentCamera.enabled = true;
		
		DynamicMovieCameraManager._instance.ClosePlayerMovieCamera();
		
	}
	
	public void OnCuePoint(ORCuePointParams cuePointParams){
		
		// Cue 0 switches to slow motion at 15% speed; cue 1 returns to normal speed.
		if(cuePointParams.cuePointIndex == 0){
			Time.timeScale = 0.15f;
		}
		
		if(cuePointParams.cuePointIndex == 1){
			Time.timeScale = 1f;
		}
	}
	
	void OnGUI(){
		GUI.depth = -100;
		
		
		// Letterbox bars: 50 pixels at the top and 80 pixels at the bottom.
		GUI.DrawTexture( new Rect(0,0,Screen.width,50),blank);
		GUI.DrawTexture( new Rect(0,Screen.height-80,Screen.width,80),blank);
	}

}
