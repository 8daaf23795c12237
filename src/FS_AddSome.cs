using UnityEngine;
using System.Collections;
 
public class FS_AddSome : MonoBehaviour {
	void Start ()
	{
		// Strips the script from each clone so the copies do not start spawning copies of their
		// own.
		StartCoroutine(MakeSomeNewOnes());
	}
	
	IEnumerator MakeSomeNewOnes () 
	{
		while (true)
		{
			// Instantiate this same gameobject and remove this script
			GameObject go = (GameObject)Instantiate(gameObject);
			Destroy(go.GetComponent<FS_AddSome>());
			
			yield return new WaitForSeconds(1f);
		}
	}
}
