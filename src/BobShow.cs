/*
 * Pops an icon in with an elastic scale-up, holds it, then bounces it out and deactivates the
 * object; ShowBob picks the icon and starts the sequence.
 */
using UnityEngine;
using Holoville.HOTween;

public class BobShow : MonoBehaviour {

	public Texture[] icons;
	
	private Vector3 initScale;
	/// <summary>
	/// Stays false until ShowBob runs, so an earlier activation hides the object instead of
	/// animating it.
	/// </summary>
	private bool init;
	
	void OnEnable () {
		initScale = transform.localScale;
		
		if(!init)
		{
			gameObject.SetActive(false);
			return;
		}
		transform.localScale = Vector3.zero;
		
		// Grows to 0.6 in 0.4s; OnStep2 then waits 1.5s and shrinks it in 0.35s, and OnFinish
		// deactivates it.
		HOTween.To(transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(0.6f, 0.6f, 0.6f)).Ease(EaseType.EaseInOutElastic).OnComplete(OnStep2));
	}
	void OnDisable()
	{
		transform.localScale = Vector3.zero;
	}
	
	void OnStep2()
	{
		HOTween.To(transform, 0.35f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBounce).OnComplete(OnFinish).Delay(1.5f));
	}
	
	void OnFinish()
	{
		gameObject.SetActive(false);
		
	}

	public void ShowBob(int id)
	{
		init = true;
	
		gameObject.SetActive(true);
		// Runs after activation, and id must fall within the icons array.
		GetComponent<Renderer>().material.mainTexture = icons[id];

		
	}
}
