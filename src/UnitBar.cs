/*
 * Spawns a floating bar for the Unit on this object under the UI camera's Center/UnitsBar node,
 * anchored to this object by anchorOffset, and registers itself on the unit's HPAttribute in
 * Awake. Callers then set the maximum with ResetBarValue and the current value with SetBarValue.
 */
using UnityEngine;

public class UnitBar : MonoBehaviour {

	public GameObject barPrefab;
	
	public Vector2 anchorOffset = new Vector2(0.5f, 5f);

    private Transform UIParent;
	public GameObject barObj;
	public UIFillProgressBar bar;
    private Unit src;

    public bool overrideScale = false; //是否更改血条的大小
    public Vector2 overriderScale = new Vector2(32, 5);

	void Awake(){
		UIParent = UICamera.mainCamera.transform.Find("Center/UnitsBar");
		if(barObj == null){
			barObj = Instantiate(barPrefab) as GameObject; 
			barObj.transform.parent = UIParent;
			barObj.transform.localPosition = Vector3.zero;
			barObj.transform.localScale = Vector3.one;
            // Rescaling needs both override sizes to be positive and prefab children named bar and
            // background.
            if (overrideScale && overriderScale.x > 0 && overriderScale.y > 0) {
                barObj.transform.Find("bar").localScale = new Vector3(overriderScale.x, overriderScale.y, 1);
                barObj.transform.Find("background").localScale = new Vector3(overriderScale.x, overriderScale.y, 1);
            }
			bar = barObj.GetComponent<UIFillProgressBar>();
			bar.anchorCamera = Camera.main;
			bar.anchorObject = gameObject;
			bar.anchorOffset = anchorOffset;
		} else {
		}
        //取得src
        src = GetComponent<Unit>();
        src.HPAttribute.bar = this;
	}

	void Start(){
	}

	void Update () {
		if(!bar.visible){
		}
	}
	
	public void SetBarValue(int hp){
		bar.SetValueCurrent(hp);
		
		// A full bar hides itself, so hp 100 of max 100 leaves it hidden.
		if(bar.valueCurrent >= bar.valueMax)Hide();
		
	}
	
	public void ResetBarValue(int hpMax, bool show = false){
		bar.SetValueMax(hpMax);
		// The bar starts full, so whether it shows depends only on show.
		bar.valueCurrent = hpMax;
		barObj.SetActive(show);
	}
	
	public void Hide(){
			barObj.SetActive(false);
	}

	void OnEnable(){
		if(barObj)
			barObj.SetActive(false);
	}
	
	void OnDisable(){
		if(barObj)
			barObj.SetActive(false);
	}
	
	
}
