/*
 * Drives the detail screen for the level picked on the world map, BigMapUI.lastSelectID. Start
 * shows the level icon and story text, then ReadData lights star sprites from saved results, shows
 * the boss-mode score and unlocks the two extra modes. SelectMode picks one of four modes from the
 * tapped button's name, PlayAnim and ActiveArrow update the highlight and text, and StartFight
 * loads the scene named for level and mode. LevelHardFactor is static, so the difficulty chosen
 * here can still be read after the scene changes.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class LevelDetailUI : MonoBehaviour
{

    public UISprite icon;

    public UILabel info;

    public UILabel winBossNo;

    public Transform starParent;

    public GameObject EAGBt;

    public GameObject BossBt;

    public GameObject[] selectArrows;

    public GameObject[] selectFrame;

    public GameObject fightBt;

    public GameObject EAGInfo;

    public GameObject BossInfo;

    public string[] storyInfo;

    public string hardModeInfo;

    /// <summary>
    /// 0 story, 1 hard story, 2 the mode behind EAGBt, 3 boss; SetInfo and StartFight branch on it.
    /// </summary>
    public int selectMode;

    /// <summary>
    /// 1.25 for mode 1 and 1 otherwise.
    /// </summary>
    public static float LevelHardFactor = 1.0f;

    public AudioClip audioClick;

    public AudioClip audioItem;

    private static Dictionary<string, int> kv;

    private bool EAGLocked = true;

    private bool BossLocked = true;

    void Start()
    {
        // The icon sprite is named by the level number, so level 4 uses sprite "4".
        if (BigMapUI.lastSelectID > 0 && icon != null)
        {
            SetInfo();
            icon.spriteName = BigMapUI.lastSelectID.ToString();
            icon.MakePixelPerfect();
        }
        ReadData();
        admob.Admob.Instance().removeBanner();
    }

    void SetInfo()
    {
        info.text = string.Empty;
        EAGInfo.SetActive(false);
        BossInfo.SetActive(false);
        if (selectMode == 0)
        {
            // storyInfo is indexed from 0, so level 1 reads storyInfo[0].
            info.text = storyInfo[BigMapUI.lastSelectID - 1];
        }
        if (selectMode == 1)
        {
            info.text = storyInfo[BigMapUI.lastSelectID - 1] + "\n\n" + hardModeInfo;
        }
        if (selectMode == 2)
        {
            EAGInfo.SetActive(true);
        }
        if (selectMode == 3)
        {
            BossInfo.SetActive(true);
        }
    }

    void ReadData()
    {
        // Per-level entry: indices 0 to 2 hold star counts for three rows, index 3 holds the boss
        // score.
        ObscuredInt[] stars = PlayerData._intance.levelStar["Level" + BigMapUI.lastSelectID];
        int starOffset = 0;
        // Each row owns three sprites: row i lights star(3i+1) up to star(3i+count). For example
        // counts 2, 0, 1 light star1, star2 and star7.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < stars[i]; j++)
            {
                starParent.Find("star" + (starOffset + 1 + j)).GetComponent<TweenColor>().enabled = true;
            }
            starOffset = starOffset + 3;
        }

        int onlyBossScore = PlayerData._intance.levelStar["Level" + BigMapUI.lastSelectID][3];
        winBossNo.text = onlyBossScore.ToString();

        // Any star in either of the first two rows unlocks both extra modes.
        int maxValue = Mathf.Max(stars[0], stars[1]);

        if (maxValue > 0)
        {
            EAGLocked = false;
            BossLocked = false;
            EAGBt.transform.Find("Background").GetComponent<UISprite>().spriteName = "level_shengcun";
            EAGBt.transform.Find("Lock").gameObject.SetActive(false);
            BossBt.transform.Find("Background").GetComponent<UISprite>().spriteName = "level_diyu";
            BossBt.transform.Find("Lock").gameObject.SetActive(false);
            // New badges appear only when this is the level just below currentLevel and that mode
            // has no result yet.
            if (BigMapUI.lastSelectID == (int)PlayerData._intance.currentLevel - 1)
            {
                //判断是否解锁的是生存模式
                if (stars[2] < 1)
                {
                    EAGBt.transform.Find("New").gameObject.SetActive(true);
                }

                //判断是否解锁的是Boss模式
                if (onlyBossScore < 1)
                {
                    BossBt.transform.Find("New").gameObject.SetActive(true);
                }
            }
        }

        // The viewed level is remembered and saved each time the screen opens.
        PlayerData._intance.lastLevel = BigMapUI.lastSelectID;
        PlayerData._intance.SavePlayerData();
    }

    public void SelectMode(GameObject src)
    {
        // Reset on every tap, including taps on locked buttons; StartFight computes it again from
        // selectMode.
        LevelHardFactor = 1.0f;
        switch (src.name)
        {
            case "StoryBt":
                selectMode = 0;
                PlayAnim(src);
                break;
            case "StoryBt2":
                selectMode = 1;
                LevelHardFactor = 1.25f;
                PlayAnim(src);
                break;
            case "EAGBt":
                if (!EAGLocked)
                {
                    selectMode = 2;
                    PlayAnim(src);
                }
                break;
            case "BossBt":
                if (!BossLocked)
                {
                    selectMode = 3;
                    PlayAnim(src);
                }
                break;
        }
    }

    void PlayAnim(GameObject src)
    {
        // The tween starts only when no iTween component is attached, so repeated taps do not
        // stack tweens.
        if (fightBt.transform.Find("Background").GetComponent<iTween>() == null)
        {
            fightBt.transform.Find("Background").GetComponent<iTweenEvent>().Play();
        }

        SetInfo();
        ActiveArrow(selectMode,src);
            SoundManager.PlayCappedSFX(audioItem, audioItem.name);
    }

    public void StartFight()
    {
        // Recomputed so the factor matches the mode actually chosen, whatever earlier taps set.
        LevelHardFactor = selectMode == 1 ? 1.25f : 1.0f;
            SoundManager.PlayCappedSFX(audioClick, audioClick.name);

        if (selectMode == 0 || selectMode == 1)
        {
            // Story and hard story share the scene "Level" + id; modes 2 and 3 append "_EAG" or
            // "_Boss", so level 5 in boss mode loads Level5_Boss.
            FadeAnim._instance.FadeAnimToScene("Level" + BigMapUI.lastSelectID);
        }

        if (selectMode == 2)
        {
            FadeAnim._instance.FadeAnimToScene("Level" + BigMapUI.lastSelectID + "_EAG");
        }

        if (selectMode == 3)
        {
            FadeAnim._instance.FadeAnimToScene("Level" + BigMapUI.lastSelectID + "_Boss");
        }
    }

    public void ActiveArrow(int id, GameObject src)
    {
        foreach (GameObject o in selectArrows)
        {
            o.SetActive(false);
        }

        foreach (GameObject o in selectFrame)
        {
            o.SetActive(false);
        }

        // All arrows and frames are hidden first, then the tapped button's Select child and the
        // arrow for this mode are shown.
        src.transform.Find("Select").gameObject.SetActive(true);
        selectArrows[id].SetActive(true);
    }

}
