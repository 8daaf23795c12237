/*
 * Runs the title screen. Awake caps the frame rate and creates the scene-switch object if none
 * exists; Start restores saved mute settings and, once checkFire becomes active, shows a notice
 * and zeroes gems and skill points when the save is flagged illegal. Buttons route by object name
 * to the world map or to quit, and the mute buttons toggle flags stored in PlayerPrefs.
 * SubmitGemCode checks a typed code before Submit posts it to a server and adds any gems granted;
 * checking keeps one request in flight, and errTime with currentTime throttles retries after
 * repeated rejections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TitleUI : MonoBehaviour
{
    public int vNo = 1013;

    public AudioClip clickA;

    public GameObject crossSFX;

    public GameObject crossBGM;

    public GameObject infoPanel;

    public UIInput input;

    public UILabel wwwInfo;

    public GameObject switchPrefab;

    public string[] msgInfo;

    public GameObject jbLabel;

    public GameObject initLabel;

    public GameObject newGameBt;

    public GameObject exitGameBt;

    public GameObject checkFire;

    public string updateURL;

    public string paidStr;

    private bool detectFinished;

    //越狱是否已检查。
    public static bool JailChecked;

    /// <summary>
    /// When true, NewGame quits the app after half a second instead of opening the world map.
    /// </summary>
    private bool needUpdate;

    private bool checking;

    /// <summary>
    /// Count of rejected codes; above 5, submissions are refused until 30 s of real time have
    /// passed since the last rejection.
    /// </summary>
    private int errTime;

    /// <summary>
    /// Real time of the last rejection, compared by Submit.
    /// </summary>
    private float currentTime;

    public static bool JBreaked = false;

	private static Dictionary<string, int> kw;

    void Awake()
    {
        Application.targetFrameRate = 30;
        // The switch prefab is created only when FadeAnim._instance is null, which keeps a single
        // scene switcher.
        if (FadeAnim._instance == null)
        {
            GameObject sw = GameObject.Instantiate(switchPrefab) as GameObject;
            sw.name = "SwitchControl";
        }
    }

    IEnumerator Start()
    {
        // Mute settings load in a separate coroutine, one frame later, while this one waits.
        StartCoroutine(SoundCheck());
        DA_AdMob.NotConnect = false;
        newGameBt.SetActive(true);
        exitGameBt.SetActive(true);
        // Waits frame by frame until checkFire is active before checking the save.
        while (!checkFire.activeInHierarchy)
        {
            yield return null;
        }
        //check jail
        if (JBreaked)
        {
        }
        else if (PlayerData.illegalSave)
        {
            jbLabel.SetActive(true);
            jbLabel.GetComponent<UILabel>().text = msgInfo[13];
            // An illegal save keeps its progress but loses gems and skill points, saved at once.
            PlayerData._intance.gems = 0;
            PlayerData._intance.remainSkillPoint = 0;
            PlayerData._intance.SavePlayerData();
        }
        DA_AdMob.WaitCheck = false;
        admob.Admob.Instance().removeBanner();
    }

    IEnumerator SoundCheck()
    {
        yield return null;
        // Both flags default to unmuted; a stored 1 means muted and any other stored value
        // unmuted, and the cross icons and sound manager follow the flags.
        GameMainUI2.globalMuteSFX = false;
        GameMainUI2.globalMuteBGM = false;
        if (PlayerPrefs.HasKey("_DA_SFX_")) {
            GameMainUI2.globalMuteSFX = PlayerPrefs.GetInt("_DA_SFX_") == 1;
        }
        if (PlayerPrefs.HasKey("_DA_BGM_")) {
            GameMainUI2.globalMuteBGM = PlayerPrefs.GetInt("_DA_BGM_") == 1;
        }
        crossSFX.SetActive(GameMainUI2.globalMuteSFX);
        crossBGM.SetActive(GameMainUI2.globalMuteBGM);
        SoundManager.MuteSFX(GameMainUI2.globalMuteSFX);
        SoundManager.MuteMusic(GameMainUI2.globalMuteBGM);

    }

    void ShowInfo()
    {
        if (!infoPanel.gameObject.activeInHierarchy)
        {
            infoPanel.SetActive(true);
        }
        else
        {
            infoPanel.SetActive(false);
        }
        SoundManager.PlaySFX(SoundManager.Load("clickItem"));
    }

    void TitleButtonClick(GameObject o)
    {
        switch (o.name)
        {
            case "BeginButton":
                FadeAnim._instance.FadeAnimToScene("WorldMap");
                break;
            case "NewGame":
                if (!needUpdate)
                {
                    FadeAnim._instance.FadeAnimToScene("WorldMap");
                }
                else
                {
                    StartCoroutine(WaitToQuit());
                }
                break;
            case "QuitGame":
                Application.Quit();
                break;
        }
        
		// The click sound plays after every branch, quit included.
		SoundManager.PlayCappedSFX(clickA, "clickA");
    }

    IEnumerator WaitToQuit()
    {
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    void PressMusicBt()
    {
        GameMainUI2.globalMuteBGM = !GameMainUI2.globalMuteBGM;
        // Stored as 1 for muted and 0 for unmuted, the same encoding SoundCheck reads at startup.
        if (GameMainUI2.globalMuteBGM) {
            PlayerPrefs.SetInt("_DA_BGM_", 1);
        }else{
            PlayerPrefs.SetInt("_DA_BGM_", 0);
        }
        SoundManager.MuteMusic(GameMainUI2.globalMuteBGM);
        crossBGM.SetActive(GameMainUI2.globalMuteBGM);
    }

    void PressSFXBt()
    {
        GameMainUI2.globalMuteSFX = !GameMainUI2.globalMuteSFX;
        if (GameMainUI2.globalMuteSFX) {
            PlayerPrefs.SetInt("_DA_SFX_", 1); 
        }else{
            PlayerPrefs.SetInt("_DA_SFX_", 0); 
        }
        SoundManager.MuteSFX(GameMainUI2.globalMuteSFX);
        crossSFX.SetActive(GameMainUI2.globalMuteSFX);
    }

    void PressResetBt()
    {
    }

    void SubmitGemCode()
    {
        // Checked in order: placeholder text or nothing typed, then a length other than 18, then
        // no network; each shows its own message and sends nothing.
        if (input.text == msgInfo[0] || input.text == string.Empty)
        {
            wwwInfo.text = msgInfo[1];
            return;
        }

        if (input.text.Length != 18)
        {
            wwwInfo.text = msgInfo[2];
            return;
        }

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // A second press while a request is pending is ignored.
            if (checking == false)
            {
                wwwInfo.text = msgInfo[3];
                checking = true;
                StartCoroutine(Submit());
            }
        }
        else
        {
            wwwInfo.text = msgInfo[4];
        }
    }

    IEnumerator Submit()
    {
        // After more than 5 rejections, a try within 30 s of the last one is refused; once 30 s
        // pass, the count resets. For example, after the sixth rejection at 100 s, tries before
        // 130 s are refused.
        if (errTime > 5)
        {
            if (Time.realtimeSinceStartup - currentTime < 30)
            {
                wwwInfo.text = msgInfo[5];
                checking = false;
                yield break;
            }
            errTime = 0;
        }

        WWWForm wf = new WWWForm();
        // The code is upper-cased before posting, so lower-case input is accepted.
        wf.AddField("key", input.text.ToUpper());
        WWW w = new WWW("https://gemcodes.example/gemcode.php", wf);
        yield return w;
        // Reply handled by substring, checked in order: "null" and "checked" count as rejections,
        // "done" carries the gem count after a "|", and anything else gets a generic message.
        if (!string.IsNullOrEmpty(w.text))
        {
            if (w.text.Contains("null"))
            {
                wwwInfo.text = msgInfo[6];
                errTime++;
                currentTime = Time.realtimeSinceStartup;
            }
            else if (w.text.Contains("checked"))
            {
                wwwInfo.text = msgInfo[7];
                errTime++;
                currentTime = Time.realtimeSinceStartup;
            }
            else if (w.text.Contains("done"))
            {
                // For a reply like "done|50" the second field gives 50 gems; only positive amounts
                // are added and saved.
                int no = System.Convert.ToInt32((w.text.Split('|'))[1]);
                wwwInfo.text = msgInfo[8] + no + msgInfo[9];
                SoundManager.PlaySFX(SoundManager.Load("getBonus"));
                if (no > 0)
                {
                    PlayerData._intance.gems += no;
                    PlayerData._intance.SavePlayerData();
                }
            }
            else
            {
                wwwInfo.text = msgInfo[10];
            }
        }
        else if (w.error != string.Empty)
        {
            wwwInfo.text = msgInfo[11];
        }
        // Cleared on every path that reaches here, so a new code can be submitted.
        checking = false;
        yield break;
    }
}
