/*
 * Introduces newly appearing enemy types during a Standard-mode level. One frame after Start,
 * AddUnits parses the selected level's entry in levelNewUnits into a wave-keyed table of items.
 * Each time a wave starts spawning, OnSpawnWave reveals one small button per listed item, records
 * which item the button shows and unlocks that item. ShowInfo, given a revealed button, fills the
 * info panel from the recorded item and freezes time; CloseInfo restores the earlier time scale. A
 * second wave handler switches to boss music on the final wave of certain levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiscoveryUI : MonoBehaviour
{

    public GameObject infoPanel;

    public UISprite bigAvt;

    public UILabel detailLabel;

    public UILabel info1;

    public UILabel info2;

    public UIGrid grid;

    public UIButton[] buttons;

    public string[] levelNewUnits;

    public static DiscoveryUI _instance;

    /// <summary>
    /// Next free slot in buttons, advanced once per revealed item; it is not reset anywhere in this
    /// class, so items from later waves fill the following slots.
    /// </summary>
    private int showCount;

    /// <summary>
    /// Time scale in effect when the panel opened, so CloseInfo can return to fast speed rather
    /// than forcing 1.
    /// </summary>
    private float lastTimeScale = 1f;

    /// <summary>
    /// Maps each revealed button to the item it currently shows; ShowInfo reads it to fill the
    /// panel.
    /// </summary>
    private Dictionary<UIButton, BaiKeItem> matchList = new Dictionary<UIButton, BaiKeItem>();
    /// <summary>
    /// Wave key, the number before the dash in a levelNewUnits entry, mapped to the items
    /// introduced in that wave.
    /// </summary>
    private Dictionary<int, List<BaiKeItem>> readList = new Dictionary<int, List<BaiKeItem>>();

    private void ShowInfo(GameObject src)
    {
        // Refuses to open during a scene fade, while paused, after the game ended or during a
        // camera sequence; the pause check also stops a second call from opening over an open
        // panel, since opening sets the time scale to 0.
        if (FadeAnim.isFading)
        {
            return;
        }
        if (Time.timeScale == 0)
        {
            return;
        }
        if (GameControl.gameState == _GameState.Ended)
        {
            return;
        }
        if (DynamicMovieCameraManager._instance.processing)
        {
            return;
        }
        // Saved here because the time scale is zeroed at the end of this method.
        lastTimeScale = Time.timeScale;
        GameCircleMenu._instance.ClearAllButtons();
        GameCircleMenu._instance.menu.menuIsActive = false;
        infoPanel.SetActive(true);
        infoPanel.transform.Find("Panel").GetComponent<iTweenEvent>().Play();
        SoundManager.PlaySFX(SoundManager.Load("winShow"));

        // A button missing from matchList still opens the panel, but the labels keep whatever they
        // showed last.
        UIButton uib = src.GetComponent<UIButton>();
        if (matchList.ContainsKey(uib))
        {
            BaiKeItem bk = matchList[uib];
            bigAvt.spriteName = bk.bSprite;
            bigAvt.MakePixelPerfect();
            detailLabel.text = bk.introduction;
            info1.text = bk.remind1;
            info2.text = bk.remind2;
        }

        // The tapped button is used up: hiding it and repositioning the grid closes the gap it
        // left.
        src.SetActive(false);
        grid.Reposition();
        Time.timeScale = 0f;
    }

    private void CloseByTime()
    {
        // Hides only the first button that is currently visible in array order, then repacks the
        // grid.
        foreach (UIButton b in buttons)
        {
            if (b.gameObject.activeInHierarchy)
            {
                b.gameObject.SetActive(false);
                grid.Reposition();
                break;
            }
        }
    }

    private void CloseInfo()
    {
        Time.timeScale = lastTimeScale;
        infoPanel.SetActive(false);
        SoundManager.PlaySFX(SoundManager.Load("clickItem"));
    }

    public void ForceHideInfo()
    {
        // Closes only when the panel is open, so the saved time scale is not reapplied over some
        // other pause.
        if (infoPanel.activeInHierarchy)
        {
            CloseInfo();
        }
    }

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        yield return null;
        if (GameControl.gameMode == _GameMode.Standard)
        {
            AddUnits();
        }
    }

    public void AddUnits()
    {
        // lastSelectID is 1-based; 0 or below means no level is selected, so nothing is read.
        if (BigMapUI.lastSelectID - 1 < 0)
        {
            return;
        }
        // Format, as parsed below: comma-separated waves, each written as wave-id+id+...; for
        // example "2-a+b,5-c" gives key 2 holding items a and b, and key 5 holding c.
        string[] waveEntries = levelNewUnits[BigMapUI.lastSelectID - 1].Split(',');
        foreach (string waveEntry in waveEntries)
        {
            string[] waveParts = waveEntry.Split('-'); 
            // Each entry needs a dash; empty ids between plus signs are skipped below.
            string[] unitIds = waveParts[1].Split('+');

            List<BaiKeItem> tempList = new List<BaiKeItem>();

            foreach (string unitId in unitIds)
            {
                if (unitId != string.Empty)
                {
                    // Ids the lookup cannot resolve come back null and are dropped, so a wave can
                    // end up with an empty list.
                    BaiKeItem bi = BaikeLockManager._instance.ReturnEnemyid(unitId);
                    if (bi != null)
                    {
                        tempList.Add(bi);
                    }
                }
            }
            // Dictionary.Add throws on a repeated key, so each wave number may appear once per
            // level entry.
            readList.Add(int.Parse(waveParts[0]), tempList);
        }
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled UI stops receiving the static
        // wave events.
        SpawnManager.onWaveStartSpawnE += OnSpawnWave;
        SpawnManager.onWaveStartSpawnE += OnSpawnWaveMusicChange;
    }

    void OnDisable()
    {
        SpawnManager.onWaveStartSpawnE -= OnSpawnWave;
        SpawnManager.onWaveStartSpawnE -= OnSpawnWaveMusicChange;
    }

    void OnSpawnWave(int id)
    {
        if (GameControl.gameMode == _GameMode.Standard)
        {
            // The event id is one ahead of the keys in readList: key 0 is revealed when id 1
            // arrives.
            int k = id - 1;
            if (readList.ContainsKey(k))
            {
                foreach (BaiKeItem b in readList[k])
                {
                    buttons[showCount].gameObject.SetActive(true);
                    buttons[showCount].transform.Find("avt").GetComponent<UISprite>().spriteName = b.sSprite;
                    // A slot's mapping is overwritten when the button already has one rather than
                    // added twice.
                    if (!matchList.ContainsKey(buttons[showCount]))
                    {
                        matchList.Add(buttons[showCount], b);
                    }
                    else
                    {
                        matchList[buttons[showCount]] = b;
                    }
                    // Revealing an item here also unlocks its entry in the lookup manager.
                    BaikeLockManager._instance.UnlockBaike(b.id);
                    SoundManager.PlaySFX(SoundManager.Load("clickItem"));
                    grid.Reposition();
                    showCount++;
                }
            }
        }
    }

    void ClickSmallBt(GameObject src)
    {
    }

    void OnSpawnWaveMusicChange(int id)
    {
        if (GameControl.gameMode == _GameMode.Standard)
        {
            // Levels 3, 7, 10, 12, 14 and 15 switch to the boss track when the wave id equals the
            // number of waves, which with a 1-based id is the last wave; other levels keep their
            // music.
            switch (BigMapUI.lastSelectID)
            {
                case 3:
                    if (id == SpawnManager.spawnManager.waves.Length)
                    {
                        SoundManager.PlayConnection("BigBoss");
                    }
                    break;
                case 7:
                    if (id == SpawnManager.spawnManager.waves.Length)
                    {
                        SoundManager.PlayConnection("BigBoss");
                    }
                    break;
                case 10:
                    if (id == SpawnManager.spawnManager.waves.Length)
                    {
                        SoundManager.PlayConnection("BigBoss");
                    }
                    break;
                case 12:
                    if (id == SpawnManager.spawnManager.waves.Length)
                    {
                        SoundManager.PlayConnection("BigBoss");
                    }
                    break;
                case 14:
                    if (id == SpawnManager.spawnManager.waves.Length)
                    {
                        SoundManager.PlayConnection("BigBoss");
                    }
                    break;
                case 15:
                    if (id == SpawnManager.spawnManager.waves.Length)
                    {
                        SoundManager.PlayConnection("BigBoss");
                    }
                    break;
            }
        }
    }
}
