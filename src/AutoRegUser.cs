/*
 * Two seconds after starting, asks CBManager to create a user from the device model plus unique
 * identifier and a random GUID, unless a PlayerPrefs flag already records success; the callback
 * sets that flag once a non-null user arrives.
 */
using UnityEngine;
using System.Collections;

public class AutoRegUser : MonoBehaviour
{

	// Use this for initialization
	IEnumerator Start ()
	{
		yield return new WaitForSeconds(2);
		if (!PlayerPrefs.HasKey ("_DAU_Created_")) {
			CBManager.instance.OnCreateUser += OnCreateUser;
			CBManager.instance.CreateUser (SystemInfo.deviceModel + SystemInfo.deviceUniqueIdentifier, System.Guid.NewGuid ().ToString ("N"), "123");
		} else {
			// A stored 0 counts as not created, so creation is tried again.
			if (PlayerPrefs.GetInt ("_DAU_Created_") == 0) {
				CBManager.instance.OnCreateUser += OnCreateUser;
				CBManager.instance.CreateUser (SystemInfo.deviceModel + SystemInfo.deviceUniqueIdentifier, System.Guid.NewGuid ().ToString ("N"), "123");
			}
		}


	}

	void OnCreateUser (CBUser user, string error)
	{
		if (user != null)
			PlayerPrefs.SetInt ("_DAU_Created_", 1);

	}

	void OnDisable ()
	{
		CBManager.instance.OnCreateUser -= OnCreateUser;
	}
}
