/*
 * Initializes the ad library on Awake, stores itself as a static instance once Start sees
 * WaitCheck cleared, and flags missing internet reachability on each level load; static helpers
 * gate ad calls on ActiveAdMob and a screen width of 1280 or less.
 */
using UnityEngine;
using System.Collections;
using admob;

public class DA_AdMob : MonoBehaviour
{
	public static bool NotConnect;

	public static bool WaitCheck = true;

	public static bool ActiveAdMob = true;

	private bool connected;

	public static int CheckLevel = 1;

	private bool inited;

	public AudioSource bSfx;

	/// <summary>
	/// Assigned in Start, so AdBonus works only after Start has run.
	/// </summary>
	public static DA_AdMob _instance;
        void Awake()
	{
                admob.Admob.Instance().initAdmob("ca-app-pub-0000000000000000/0000000000","ca-app-pub-0000000000000000/0000000000");

	}
	// Use this for initialization
	IEnumerator Start ()
	{
		_instance = this;

		while(WaitCheck) yield return null;
		if(ActiveAdMob)
		{
		}
	}
	
	void OnLevelWasLoaded()
	{
		NotConnect = false;
		if (Application.internetReachability == NetworkReachability.NotReachable)NotConnect = true;
		// The first level load only sets inited; the boss-level check applies from the second load
		// on.
		if(!inited) inited = true;
		else if(Application.loadedLevelName.Contains("_Boss"))
		{
		}
	}

	public static void ShowAdNow()
	{
		if(ActiveAdMob && Screen.width <= 1280)
		{
		}
	}
	
	public static void ShowAdNowTL()
	{
		if(ActiveAdMob && Screen.width <= 1280)
		{
		}
	}
	
	public static void ShowAdNowTR()
	{
		// With the default CheckLevel of 1, this returns early.
		if(CheckLevel <= 3)return;
		if(ActiveAdMob && Screen.width <= 1280)
		{
		}
	}
	
	public static void HideAd()
	{
		if(ActiveAdMob)
		{
		}
	}

        public static void HideAd(bool hide)
        {
                if(ActiveAdMob)
                {
                }
        }

	public static void PlayBonusSFX()
	{
	}
	
	public static void AdBonus()
	{
		_instance.bSfx.Play();
		// Sends GetBonusGem with 2 to the child named PlayerData under the root transform.
		_instance.transform.root.Find("PlayerData").gameObject.SendMessage("GetBonusGem", 2);
	}
}
