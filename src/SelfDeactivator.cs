using UnityEngine;
using System.Collections;

public class SelfDeactivator : MonoBehaviour {
	
	public float duration=1f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Restarts the countdown on every enable, so a reused pooled object gets the full duration
	/// again.
	/// </summary>
	void OnEnable () {
		StartCoroutine(DeactivateRoutine());
	}
	
	IEnumerator DeactivateRoutine() {
		yield return new WaitForSeconds(duration);
		ObjectPoolManager.Unspawn(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
