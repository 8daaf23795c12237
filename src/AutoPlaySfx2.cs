/*
 * Plays clip once through SoundManager when the object starts.
 */
using UnityEngine;

public class AutoPlaySfx2 : MonoBehaviour {

	public AudioClip clip;
	public bool firstPlay=false;
	private bool first=true;
	
	void Start () {
		SoundManager.PlaySFX(clip);
	}
}
