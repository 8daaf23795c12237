/*
 * Creates a floating text label under the HUD root that tracks this unit, then shows a random
 * creep or hero line every 25 to 39 seconds while enabled, plus coloured text on request.
 */
using UnityEngine;
using System.Collections;

public class UnitHUDText : MonoBehaviour {

	public int speechType; //0 - creep, 1 - hero

	
	private GameObject child;
	private HUDText mText;
	private UIFollowTarget follow;

	void Awake () {
		// The label is parented under HUDRoot rather than this unit, so UIFollowTarget positions
		// it; showOffset raises it by the collider height.
		child = NGUITools.AddChild(HUDRoot.go, LevelConfiger._instance.hudTextPrefab);
		mText = child.GetComponent<HUDText>();		
		follow = child.GetComponent<UIFollowTarget>();	
		follow.target = transform;
		follow.showOffset = new Vector3(0, GetComponent<BoxCollider>().bounds.size.y, 0);
	}
	
	void Start () {
	
	}

	void OnEnable(){
		StartCoroutine("SetRandomSpeech");
	}
	void OnDisable(){
		StopAllCoroutines();
	}

	IEnumerator SetRandomSpeech(){
		// With int arguments the maximum is excluded, so the wait is 25 to 39 seconds.
		yield return new WaitForSeconds(Random.Range(25, 40));
		if(speechType == 0){
			mText.Add(LevelConfiger._instance.creepRandomSpeech[Random.Range(0, LevelConfiger._instance.creepRandomSpeech.Length)], Color.yellow, 0.1f);
			follow.SetVisible(true);
		}
		if(speechType == 1){
			mText.Add(LevelConfiger._instance.heroRandomSpeech[Random.Range(0, LevelConfiger._instance.heroRandomSpeech.Length)], Color.white, 0.1f);
			follow.SetVisible(true);
		}

		// The coroutine restarts itself rather than looping, and OnDisable ends the chain.
		if(GameControl.gameState != _GameState.Ended ){
			StartCoroutine("SetRandomSpeech");
		}
	}
	


	public void SetRedText(string s){
		mText.Add(s, Color.red, 0.1f);
		follow.SetVisible(true);
	}

	public void SetYellowText(string s){
		mText.Add(s, Color.yellow, 0.1f);
		follow.SetVisible(true);
	}

	public void SetGemsText(string s){
		mText.Add(s, GameMainUI2._instance.gemColor, 0.1f);
		follow.SetVisible(true);
	}
}
