/*
 * Runs the shop tutorial once on level 3. Start marks it done in saved player data and jumps to
 * the tap-through steps, which light one arrow and its click target at a time. Guide1 to Guide4
 * form a timed hint chain, each step waiting 6 seconds.
 */
using UnityEngine;
using System.Collections;

public class ShopGuide : MonoBehaviour {
	
	public GameObject guide;
	public GameObject[] arrow;
	public GameObject[] hint;
	int step;
	bool autoplay=true;
	
	public UIButton[] click;
	public GameObject black;
	
	// Use this for initialization
	static bool Checked=false;
	/// <summary>
	/// On any other level, or once Guide[3] is set, the object deactivates itself.
	/// </summary>
	IEnumerator Start () {
		step= 0;
		if(PlayerData._intance.currentLevel == 3 && PlayerData._intance.Guide[3]==0)
		{
			PlayerData._intance.Guide[3] = 1;
			PlayerData._intance.SavePlayerData();//引导已完成，写写存档
			// Starts at Guide5, skipping the timed hints.
			StartCoroutine("Guide5");
			yield return null;	
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	public IEnumerator Guide1()
	{
		yield return null;
		hint[0].SetActive(false);
		hint[1].SetActive(true);
		step =1;
		yield return new WaitForSeconds(6);
		// Each hint step moves on only if its hint is still shown, so hiding the hint within the 6
		// seconds stops the chain.
		if(hint[1].activeSelf)
			StartCoroutine("Guide2");		
	}
	public IEnumerator Guide2()
	{
				hint[1].SetActive(false);
		
		hint[2].SetActive(true);
		step =2;
		yield return new WaitForSeconds(6);
		if(hint[2].activeSelf)
			StartCoroutine("Guide3");
	}
	public IEnumerator Guide3()
	{
		hint[2].SetActive(false);
		hint[3].SetActive(true);
		step =3;
		yield return new WaitForSeconds(6);
		if(hint[3].activeSelf)
			StartCoroutine("Guide4");
	}
	public IEnumerator Guide4()
	{
		hint[3].SetActive(false);
		hint[4].SetActive(true);
		step =4;
		yield return new WaitForSeconds(6);
		if(hint[4].activeSelf)
			StartCoroutine("Guide5");
	}
	/// <summary>
	/// Guide5 to Guide7 only swap arrows and click targets; nothing in this class starts Guide6 or
	/// Guide7.
	/// </summary>
	public IEnumerator Guide5()
	{
		step =5;
		autoplay=false;
		arrow[0].SetActive(true);
		click[0].gameObject.SetActive(true);
		yield return null;
	}
	public IEnumerator Guide6()
	{
		step =6;
		arrow[0].SetActive(false);
		click[0].gameObject.SetActive(false);
		arrow[1].SetActive(true);
		click[1].gameObject.SetActive(true);
		yield return null;
	}
	public IEnumerator Guide7()
	{
		arrow[1].SetActive(false);
		click[1].gameObject.SetActive(false);
		arrow[2].SetActive(true);
		click[2].gameObject.SetActive(true);
		yield return null;
	}
	/// <summary>
	/// Waits 0.6 seconds before deactivating the guide.
	/// </summary>
	IEnumerator close()
	{
		yield return new WaitForSeconds(0.6f);
		gameObject.SetActive(false);
	}
	
}
