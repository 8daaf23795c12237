/*
 * Pairs an AudioSource with its Transform and an in-use flag.
 */
using UnityEngine;

[System.Serializable]
public class AudioObject {
	public AudioSource source;
	public bool inUse;
	public Transform thisT;
	
	public AudioObject(AudioSource src, Transform t) {
		source = src;
		thisT = t;
	}
}
