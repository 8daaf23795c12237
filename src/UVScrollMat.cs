/*
 * Scrolls the main texture of one material on this object's renderer, moving the offset over time
 * at separate X and Y speeds.
 */
using UnityEngine;

public class UVScrollMat : MonoBehaviour
{
	public int matIndex;
	public float scrollSpeedX = 0.5F;
	public float scrollSpeedY = 0.5F;
	private Vector2 Off;



	void Start ()
	{

	}

	void Update ()
	{
		// The offset grows with elapsed time; for example, a speed of 0.5 at 4 seconds gives 2.
		Off.x = (Time.time * scrollSpeedX);
		Off.y = (Time.time * scrollSpeedY);
		
		gameObject.GetComponent<Renderer>().materials[matIndex].mainTextureOffset = new Vector2(Off.x, Off.y);
	}
}
