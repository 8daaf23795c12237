/*
 * Holds an array of positions and an initial size, both set in the inspector.
 */
using UnityEngine;

public class AutoResolution : MonoBehaviour {
	
	public Vector3[] newPos;
	
	public Vector2 initSize;
	
	void Start () {
		
	}
	
	void Update () {
	
	}
}
