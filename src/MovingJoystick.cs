using UnityEngine;

/// <summary>
/// Plain value holder with no behaviour; joystickValue starts at zero.
/// </summary>
public class MovingJoystick {

	public	string 					joystickName;											// The controller name
	public	Vector2					joystickAxis;											// The values this simulates
	public	Vector2					joystickValue		= Vector2.zero;						// The current joystick value
	
	public MovingJoystick()
	{
		
	}
}
