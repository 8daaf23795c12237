/*
 * Click handler that restores normal time and fades to the scene named in ToScene, first playing a
 * sound and sending an optional message.
 */
using UnityEngine;

public class GoToScene : MonoBehaviour 
{
	public string ToScene=string.Empty;
	
	public AudioClip closeA;
	
	public GameObject msgObj;
	public string msgSend;
		
	void Start () 
	{
	
	}
	
	void OnClick()
	{
		// The sound and message are skipped while a fade runs, but the fade call is made either
		// way.
		Time.timeScale=1;
		if(!FadeAnim.isFading)
		{
			if(closeA!=null)
			{
				SoundManager.PlayCappedSFX(closeA,"clickMove");
			}
		
			if(msgSend!=string.Empty && msgObj!=null)
			{
				msgObj.SendMessage(msgSend, SendMessageOptions.DontRequireReceiver);
			}
		}
			
		FadeAnim._instance.FadeAnimToScene(ToScene);
	}
}
