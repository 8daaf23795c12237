using UnityEngine;

public class Utility : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// active

	public static bool IsActive(GameObject obj){
		if(obj.active) return true;
		return false;
	}

	/// <summary>
	/// Skips the recursive call when the object already has the requested state.
	/// </summary>
	public static void SetActive(GameObject obj, bool flag){
		if(IsActive(obj) != flag)
			obj.SetActiveRecursively(flag);
	}
	
	/// <summary>
	/// Only descendants change; the root keeps its own layer.
	/// </summary>
	public static void SetLayerRecursively(Transform root, int layer){
		foreach(Transform tr in root){
			tr.gameObject.layer = layer;
			SetLayerRecursively(tr, layer);
		}
	}

}
