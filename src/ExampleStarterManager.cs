/*
 * Loads the scene named by its string argument and keeps no state.
 */
using UnityEngine;

public class ExampleStarterManager : MonoBehaviour {

	public ExampleStarterManager()
	{
	}

	public void LoadMap(string _mapName)
	{
                 	Application.LoadLevel(_mapName);
	}
}
