/*
 * Plays clip at this object's position each time it is enabled, silencing the first enable unless
 * firstPlay is set.
 */
using UnityEngine;

public class AutoPlaySfx : MonoBehaviour {

	public AudioClip clip;
	public bool firstPlay=false;
	private bool first=true;
	
	void OnEnable () {
		if(!firstPlay)
		{
			if(!first)AudioManager.PlaySound(clip, transform.position);
			else first=false;
		}
		else AudioManager.PlaySound(clip, transform.position);
	}
}
