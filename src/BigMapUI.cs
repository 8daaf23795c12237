/*
 * Runs the level-select map screen. Start hides locked levels, works out which side buttons,
 * guides and hints to show, scrolls the map near the last played level and draws each level's
 * stars and flags. The remaining star count is worked out here and saved before the guide and hint
 * code displays it. OpenLevel records the chosen level in static fields that outlive the scene
 * load, and the two sound toggles store their mute state in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class BigMapUI : MonoBehaviour
{
	public static string lastSelectScene = string.Empty;
	/// <summary>
	/// Stays -1 until OpenLevel sets it. While it is still negative, Start clamps currentLevel to
	/// 1..15 and copies it to lastLevel.
	/// </summary>
	public static int lastSelectID = -1;

	public AudioClip clickA;

	public GameObject bkHint;
	public GameObject shopHint;
	public GameObject techHint;
	public GameObject heroHint;
	public GameObject newHeroHint;
	public GameObject guideParent;
	public GameObject techGuide;
	public GameObject heroGuide;
	public GameObject shopGuide;
	public GameObject iconBar;
	public GameObject iconBk;

	public UISprite shopBt;
	public UISprite heroBt;
	public UISprite techBt;
	public UISprite baikeBt;

	public GameObject crossBGM;
	public GameObject crossSFX;

	void Awake()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_RIGHT, 0);
		admob.Admob.Instance().loadInterstitial(); 

		StartCoroutine(SoundCheck());

		// Every level numbered above currentLevel is hidden; with currentLevel 3, Level4 to
		// Level15 are switched off.
		for(int i = 1;i<16;i++)
		{
			if(PlayerData._intance.currentLevel < i)
			{
				GameObject go = transform.Find("MainPanel").Find("Level"+i).gameObject;
				go.SetActive(false);
			}
		}

		//从其他场景跳回内部 
		if(lastSelectID < 0)
		{
			if(PlayerData._intance.currentLevel > 15)
			{
				PlayerData._intance.currentLevel = 15;
			}
			if(PlayerData._intance.currentLevel < 1)
			{
				PlayerData._intance.currentLevel = 1;
			}
			PlayerData._intance.lastLevel = PlayerData._intance.currentLevel;
		}

		// At level 1 the shop, tech and hero buttons get their "W" sprites and lose their
		// GoToScene components. At level 2 only shop and hero do, so the tech button the level-2
		// guide points to keeps working.
		if (PlayerData._intance.currentLevel == 1)
		{
			shopBt.spriteName = "ShopBtW";
			techBt.spriteName = "TechnicBtW";
			heroBt.spriteName = "HerobTW";
			Destroy(shopBt.transform.parent.GetComponent<GoToScene>());
			Destroy(heroBt.transform.parent.GetComponent<GoToScene>());
			Destroy(techBt.transform.parent.GetComponent<GoToScene>());
		}

		if (PlayerData._intance.currentLevel == 2)
		{
			shopBt.spriteName = "ShopBtW";
			heroBt.spriteName = "HerobTW";
			Destroy(shopBt.transform.parent.GetComponent<GoToScene>());
			Destroy(heroBt.transform.parent.GetComponent<GoToScene>());
		}

		DA_AdMob.CheckLevel = PlayerData._intance.currentLevel;

		// Order matters: remainStars must be computed before the guide and tech hint display it,
		// and DealWithGuide must run before ShowHint and ShowStars, because both read the guide
		// state through IsGuideShow.
		JumpToView();
		CaculateRemainStars();
		DealWithGuide();
		ShowHint();
		ShowStars();
		admob.Admob.Instance().removeBanner();
	}

	/// <summary>
	/// Earned stars are all three entries of each of the 15 levels added together. Spent stars are,
	/// for each technic, cost[0] through cost[level-1]; a technic at level 2 with costs {1,2,...}
	/// spends 3.
	/// </summary>
	private void CaculateRemainStars()
	{
		//计算关卡获得的星星数
		int sumStars = 0;

		for(int i = 1;i<= 15;i++)
		{
			ObscuredInt[] stars = PlayerData._intance.levelStar["Level"+i];
			sumStars+= stars[0]+stars[1]+stars[2];
		}
		
		int spendStars = 0;
		
		TechnicAttr taJianTa = PlayerData._intance.technic["jianta"];
		TechnicAttr taPao = PlayerData._intance.technic["pao"];
		TechnicAttr taMofata = PlayerData._intance.technic["mofata"];
		TechnicAttr taBingying = PlayerData._intance.technic["bingying"];

		//计算塔、兵营升级消耗的星星数
		foreach(KeyValuePair<string, TechnicAttr> kvp in PlayerData._intance.technic)
		{
			if(kvp.Value.level > 0)
			{
				for(int i = 0; i < kvp.Value.level; i++)
				{
					spendStars+= kvp.Value.cost[i];
				}
			}
		}

		//计算剩余星星数
		PlayerData._intance.remainStars = sumStars - spendStars;
		PlayerData._intance.SavePlayerData();
	}

	/// <summary>
	/// Level 2 with Guide[1] at 0 opens the tech guide. At level 3, Guide[3] at 0 opens the shop
	/// guide, and Guide[3] at 1 with Guide[2] at 0 opens the hero guide. At any other level the
	/// whole guide parent is hidden.
	/// </summary>
	private void DealWithGuide()
	{
		//第1关胜利提示进入科技馆 
		if(PlayerData._intance.currentLevel == 2)
		{
			//进入科技馆
			if(PlayerData._intance.Guide[1] == 0)
			{
				techGuide.SetActive(true);
				techGuide.transform.Find("TechBt/Hint").gameObject.SetActive(true);
				techGuide.transform.Find("TechBt/Hint/BKNo").GetComponent<UILabel>().text = PlayerData._intance.remainStars.ToString();
			}
		}
		else if(PlayerData._intance.currentLevel == 3)
		{
			//第2关胜利提示进入商店
			if(PlayerData._intance.Guide[3] == 0)
			{
				shopGuide.SetActive(true);
				shopGuide.transform.Find("ShopBt/Hint").gameObject.SetActive(true);
				shopGuide.transform.Find("ShopBt/Hint/BKNo").GetComponent<UILabel>().text = "1";
			}
			if(PlayerData._intance.Guide[3] == 1 && PlayerData._intance.Guide[2] == 0)
			{
				heroGuide.SetActive(true);
				heroGuide.transform.Find("HeroBt/Hint").gameObject.SetActive(true);

				heroGuide.transform.Find("HeroBt/Hint/BKNo").GetComponent<UILabel>().text = "1";

				heroGuide.transform.Find("HeroBt").Find("NewHero").gameObject.SetActive(true);
			}
		}
		else
		{
			guideParent.SetActive(false);
		}
	}

	/// <summary>
	/// Each range of lastLevel picks a fixed panel offset; lastLevel 9 falls in 8..10 and gives
	/// (-400,70). Values of 3 or less use the first position, and values above 15 leave the panel
	/// where it is.
	/// </summary>
	private void JumpToView()
	{
		//MainPanel起始位置
		if(PlayerData._intance.lastLevel <= 3)
		{
			transform.Find("MainPanel").localPosition = new Vector3(155,-113,0);
		}
		if(PlayerData._intance.lastLevel >= 4 && PlayerData._intance.lastLevel <= 5)
		{
			transform.Find("MainPanel").localPosition = new Vector3(-216,216,0);
		}
		if(PlayerData._intance.lastLevel >= 6 && PlayerData._intance.lastLevel <= 7)
		{
			transform.Find("MainPanel").localPosition = new Vector3(-233,-155,0);
		}
		if(PlayerData._intance.lastLevel >= 8 && PlayerData._intance.lastLevel <= 10)
		{
			transform.Find("MainPanel").localPosition = new Vector3(-400,70,0);
		}
		if(PlayerData._intance.lastLevel >= 11 && PlayerData._intance.lastLevel <= 13)
		{
			transform.Find("MainPanel").localPosition = new Vector3(-400,355,0);
		}
		if(PlayerData._intance.lastLevel == 14)
		{
			transform.Find("MainPanel").localPosition = new Vector3(145,448,0);
		}
		if(PlayerData._intance.lastLevel == 15)
		{
			transform.Find("MainPanel").localPosition = new Vector3(-155,500,0);
		}
	}

	/// <summary>
	/// Every red hint is held back while any guide is visible, so the two never show at once.
	/// </summary>
	private void ShowHint()
	{
		//科技馆小红叹号提示
		if(PlayerData._intance.remainStars > 0 && !IsGuideShow())
		{
			techHint.SetActive(true);
			techHint.transform.Find("BKNo").GetComponent<UILabel>().text = PlayerData._intance.remainStars.ToString();
		}

		//英雄大殿小红叹号提示
		if(PlayerData._intance.remainSkillPoint > 0 && !IsGuideShow())
		{
			heroHint.SetActive(true);
			heroHint.transform.Find("BKNo").GetComponent<UILabel>().text = "!";
		}
		//商店小红叹号提示
		if(PlayerData._intance.currentLevel >= 3 && !IsGuideShow())
		{
			shopHint.SetActive(true);
			shopHint.transform.Find("BKNo").GetComponent<UILabel>().text = "1";
		}
	}

	private void ShowStars()
	{
		for(int j = 1;j<= PlayerData._intance.currentLevel;j++)
		{
			Transform points = transform.Find("MainPanel/Level"+j).Find("Points");
			points.gameObject.SetActive(true);
			ObscuredInt[] stars = PlayerData._intance.levelStar["Level"+j];
			// The highest of the three entries decides how many flag icons appear; {3,2,0} gives
			// 3, so flag1 to flag3 are shown, and it also needs the "flag"+n children to exist up
			// to that count.
			int star = Mathf.Max(new int[]{ stars[0], stars[1], stars[2] });
			if(star > 0)
			{
				Transform go = transform.Find("MainPanel/Level"+j).Find("Stars");
				go.gameObject.SetActive(true);

				go.Find("flag").gameObject.SetActive(true);
				go.Find("flag").GetComponent<UISprite>().spriteName = "flag0";

				// The sprite is chosen in order: stars[1] of at least 2 gives "flag2", otherwise
				// stars[2] of at least 2 gives "flag", otherwise "flag0" stays.
				if(stars[1] >= 2)
				{
					go.Find("flag").GetComponent<UISprite>().spriteName = "flag2";

				}
				else if(stars[2] >= 2)
				{
					go.Find("flag").GetComponent<UISprite>().spriteName = "flag";
				}
				for(int i = 1;i<= star;i++)
				{
					go.Find("flag"+i).gameObject.SetActive(true);
				}
			}
			else if(j == PlayerData._intance.currentLevel && !IsGuideShow())
			{
				points.Find("arrow").gameObject.SetActive(true);
			}
		}
	}

	private bool IsGuideShow()
	{
		return techGuide.activeInHierarchy || heroGuide.activeInHierarchy || shopGuide.activeInHierarchy;
	}

	public void OpenLevel(GameObject src)
	{
		lastSelectScene = src.name;
		// The button's name must be "Level" followed by a number; "Level7" gives 7, and any other
		// name makes int.Parse throw.
		lastSelectID = int.Parse(src.name.Replace("Level", string.Empty));
		if (lastSelectID == 1)
		{
			FadeAnim._instance.FadeAnimToScene("Story");
		}
		else
		{
			FadeAnim._instance.FadeAnimToScene("LevelDetail");
			SoundManager.PlayCappedSFX(clickA, "clickMove");
		}
	}
	/// <summary>
	/// Flips the shared BGM mute flag and stores 1 for muted or 0 for unmuted under "_DA_BGM_". The
	/// cross icon is shown only while muted.
	/// </summary>
	void PressMusicBt()
	{
		GameMainUI2.globalMuteBGM = !GameMainUI2.globalMuteBGM;
		if(GameMainUI2.globalMuteBGM)
		{
			PlayerPrefs.SetInt("_DA_BGM_", 1);
		}
		else
		{
			PlayerPrefs.SetInt("_DA_BGM_", 0);
		}
		SoundManager.MuteMusic(GameMainUI2.globalMuteBGM);

		crossBGM.SetActive(GameMainUI2.globalMuteBGM);
	}

	void PressSFXBt()
	{
		GameMainUI2.globalMuteSFX = !GameMainUI2.globalMuteSFX;
		if(GameMainUI2.globalMuteSFX)
		{
			PlayerPrefs.SetInt("_DA_SFX_", 1);
		}
		else
		{
			PlayerPrefs.SetInt("_DA_SFX_", 0);
		}
		SoundManager.MuteSFX(GameMainUI2.globalMuteSFX);
		
		crossSFX.SetActive(GameMainUI2.globalMuteSFX);
	}

	IEnumerator SoundCheck()
	{
		// Waits one frame, then applies the shared mute flags to the cross icons and SoundManager.
		yield return null;
		
		crossSFX.SetActive(GameMainUI2.globalMuteSFX);
		crossBGM.SetActive(GameMainUI2.globalMuteBGM);
		
		SoundManager.MuteSFX(GameMainUI2.globalMuteSFX);
		SoundManager.MuteMusic(GameMainUI2.globalMuteBGM);
	}
}
