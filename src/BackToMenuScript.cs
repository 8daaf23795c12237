/*
 * Draws one image button every GUI pass and loads the starter scene when it is clicked.
 */
using UnityEngine;

public class BackToMenuScript : MonoBehaviour {
	
	
	/// <summary>
	/// Fractions of screen size: for example, x 0.5 on an 800-pixel-wide screen gives 400.
	/// </summary>
	public Rect btnPosition; // button position in the screen
	public GUIStyle styleBtn;
	


	void OnGUI () {

		if(GUI.Button(new Rect(btnPosition.x*Screen.width, btnPosition.y*Screen.height, btnPosition.width*Screen.width, btnPosition.height*Screen.width  ),string.Empty,styleBtn)) // first button
		{
			Application.LoadLevel("0_ExampleStarter");
		}
	}
}
