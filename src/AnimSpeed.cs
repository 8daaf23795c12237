using UnityEngine;

public class AnimSpeed : MonoBehaviour
{
	public float spd = 5;
	// Use this for initialization
	void Start ()
	{
		// Sets the speed of the default clip only. Other clips on the Animation keep their speed.
		GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = spd;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
