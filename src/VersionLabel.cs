using UnityEngine;

public class VersionLabel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		// Kept across scene loads so the label stays on screen in every scene.
		GameObject.DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnGUI ()
	{
		GUI.depth = 0;
		GUI.Label (new Rect(Screen.width/2 - 105, Screen.height-24, 450 ,25), "TDTK version2.2 Demo by J.Doe");
	}
}
