/*
 * Keeps a button over the world point target each frame, projecting it through the main camera and
 * the UI camera into coordinates centred on the screen middle. Off-screen, it is clamped to the
 * edge and given another sprite, and its click, tween and button are turned off; back on-screen
 * they are restored.
 */
using UnityEngine;
public class AttatchUITo3D : MonoBehaviour
{
	public Vector3 target;
	private UIButton bt;
	private UISprite sprite;
	private UIButtonMessage msg;
	private iTweenEvent tweenEvent;
	private bool outside,check = true;
	private float x, y, spaceB = 48, spaceS = 32;
	private Vector3 pos, scaleS = new Vector3(36,36,1), scaleB = new Vector3(66,61,1);
	
	private void Start()
	{
		sprite = transform.Find("Button/Background").GetComponent<UISprite>();
		bt = transform.Find("Button").GetComponent<UIButton>();
		msg = transform.Find("Button").GetComponent<UIButtonMessage>();
		tweenEvent = bt.GetComponent<iTweenEvent>();
		
		tweenEvent.Play();
	}
	
	private void Update()
	{
		if(Camera.main == null || UICamera.currentCamera == null) return;
		
		Vector3 v = Camera.main.WorldToViewportPoint(target);
		Vector3 v2 = UICamera.currentCamera.ViewportToScreenPoint (v);

		pos.x = v2.x - Screen.width/2;
		pos.y = v2.y - Screen.height/2;
		
		outside = false;
		
		// With a width of 800 the right limit is 400-24=376, so a point at 420 is clamped to 376
		// and counts as outside.
		if (pos.x > Screen.width/2 - spaceB/2)
		{
			outside = true;
			pos.x = Screen.width/2 - spaceB/2;
		}
		
		if (pos.x < -Screen.width/2 + spaceB/2)
		{
			outside = true;
			pos.x = -Screen.width/2 + spaceB/2;
		}
		
		if (pos.y > Screen.height/2 - spaceB)
		{
			outside = true;
			pos.y = Screen.height/2 - spaceB;
		}
		
		if (pos.y < -Screen.height/2)
		{
			outside = true;
			pos.y = -Screen.height/2;
		}
		
		if (outside)
		{
      sprite.spriteName = "fightBt4";
				// msg.enabled records the current state, so the disabling and re-enabling run once
				// per transition, not every frame.
				if(msg.enabled)
				{
					sprite.MakePixelPerfect();

        	tweenEvent.Stop();
        	msg.enabled = false;
        	bt.enabled = false;
      	}

		}
		else
		{
        sprite.spriteName = "fightBt";
				if(!msg.enabled)
				{
					
					msg.enabled = true;
					bt.transform.localScale = Vector3.one;
					sprite.MakePixelPerfect();
					tweenEvent.Play();
					bt.enabled = true;
				}
				
      }
		
		transform.localPosition = pos;
	}
}
