/*
 * Turns the object each frame to face the same way as the main camera, and does nothing while its
 * renderer is hidden.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
	private Transform self;


	private Transform mainCam;
	private Vector3 factor = Vector3.back;
	
	void OnEnable ()
	{
		self = transform;
		if (Camera.main)
		{
			mainCam = Camera.main.transform;
			
		}
	}
	
	void Update ()
	{
		if (!GetComponent<Renderer>().enabled)
			return;
		
		
		
		// Looks the camera up again, since no main camera may exist when the object is enabled.
		if (mainCam == null && Camera.main)
		{
			mainCam = Camera.main.transform;
		}
		if (mainCam != null && self && GetComponent<Renderer>().enabled)
		{
			
			
			// The forward axis points opposite the camera's view and the up axis matches the
			// camera's up.
			self.LookAt(self.position + mainCam.rotation * factor, mainCam.rotation * Vector3.up);
		}
	}
}
