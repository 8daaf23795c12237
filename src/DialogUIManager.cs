/*
 * Plays a scripted conversation from tAsset. Each row becomes a DialogInfo keyed by row number,
 * and dialog 1 starts one frame after Start unless no tAsset was assigned. While a line plays, the
 * objects in switchObjWithStory are hidden and LateUpdate types the content one character per
 * updateInterval. PlayNextDialog either completes the current line or moves to the next one.
 * Closing restores the hidden UI, and a frame later it sets up the skill bar for the game mode.
 * currentDialogID, charIndex and playContentByWord are shared by these methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class DialogInfo
{
    public int mID;
    public string uiSpriteName;
    public string speaker;
    public string content;
    public bool side;
}


public class DialogUIManager : MonoBehaviour {
    public TextAsset tAsset;
    public UIPanel uiPanel;
    private double lastInterval;
    /// <summary>
    /// Seconds between typed characters. LateUpdate measures them with Time.realtimeSinceStartup,
    /// so typing continues while timeScale is 0.
    /// </summary>
    public float updateInterval = 0.5f;
    public Transform leftSide;
    public Transform rightSide;
    /// <summary>
    /// Objects hidden while a dialog shows. Entry 0 must contain the MagicPanel children that
    /// ActiveEAGSkill and ActiveAllSkillBar look up.
    /// </summary>
    public GameObject[] switchObjWithStory;
    public GameObject subTitleObj;

    public static DialogUIManager _instance;

    private Dictionary<int, DialogInfo> DialogInfoList;
    private int currentDialogID = 1;

    public bool showing
    {
        get { return uiPanel.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Starts true. Awake sets it false only when tAsset is missing, and then LateUpdate does
    /// nothing.
    /// </summary>
    private bool activeDialog = true;
    private bool playContentByWord;
    private UISprite headSprite;
    private UILabel speaker;
    private UILabel content;
    private UIButton next;
    private int charIndex;
    private string parsecolor;

    void Awake()
    {
        _instance = this;
        headSprite = uiPanel.transform.Find("headtitle").GetComponent<UISprite>();
        speaker = uiPanel.transform.Find("name").GetComponent<UILabel>();
        content = uiPanel.transform.Find("content").GetComponent<UILabel>();
        if (tAsset != null)
        {
            if (GameControl.gameMode == _GameMode.Adventure)
            {
                activeDialog = true;
                
            }

            if (DialogInfoList == null)
            {
                DialogInfoList = new Dictionary<int, DialogInfo>();
                OOFormArray form = OOFormArray.ReadFromTextAsset(tAsset);
                
                // Row 0 is skipped and row i becomes dialog i, so IDs run from 1 to Count with no
                // gaps. PlayNextDialog and LateUpdate rely on this when they compare IDs with
                // Count.
                for (int i = 1; i < form.mRowCount; i++)
                {
                    form.SetCurrentRow(i);
                    DialogInfo info = new DialogInfo()
                    {
                        mID = i,
                        uiSpriteName = form.GetString(0),
                        content = form.GetString(2),
                        side = form.GetInt("Side") == 0 ? true : false,
                        speaker = form.GetString(1),


                    };
                    DialogInfoList[i] = info;
                }
            }

        }
        else
        {
            activeDialog = false;    
        }
    }
	// Use this for initialization
	IEnumerator  Start () {
        // Resumes a frame later, by which time the Start methods of objects loaded with the scene
        // have run.
        yield return null;
        if (activeDialog)
        {
            PlayDialogByID(1);
        }
        else
        {
            
            CloseDialog();
        }
	}
	
    public void PlayDialogByID(int _id)
    {
        HideUIExceptStory();    
        // Typing starts on, and lastInterval is reset below, so the first character appears one
        // updateInterval after the call. content.text is not cleared here; PlayNextDialog clears
        // it before advancing.
        playContentByWord = true;
        uiPanel.gameObject.SetActive(true);
        currentDialogID = _id;
        charIndex = 0;
        // The panel is already shown and the story UI hidden before these checks, so an unknown ID
        // types nothing; one past the last row is closed by LateUpdate.
        if (!DialogInfoList.ContainsKey(_id)) { playContentByWord = false; return; }
        if (DialogInfoList[_id] == null) { return; }
        if (DialogInfoList[_id].content == string.Empty) { Debug.Log("no record"); return; }

        // The portrait goes to leftSide or rightSide. The speaker label sits 50 units above it,
        // shifted +100 x on the left and -150 x on the right.
        if (DialogInfoList[_id].side)
        {
            headSprite.transform.localPosition = leftSide.localPosition;
            speaker.transform.localPosition = leftSide.localPosition + new Vector3(100, 50, 0);
        }
        else
        {
            headSprite.transform.localPosition = rightSide.localPosition;
            speaker.transform.localPosition = rightSide.localPosition + new Vector3(-150, 50, 0);
        }
        headSprite.spriteName = DialogInfoList[_id].uiSpriteName;
        speaker.text = DialogInfoList[_id].speaker;
        lastInterval = Time.realtimeSinceStartup;
        headSprite.MakePixelPerfect();
    }

    /// <summary>
    /// For IDs below Count, a click during typing first shows the whole line, and the next click
    /// clears it and plays the next ID. On the last ID, the second click closes the dialog instead.
    /// Example with Count 3: on dialog 3 the first click fills the text and the second calls
    /// CloseDialog.
    /// </summary>
    public void PlayNextDialog()
    {
        if (currentDialogID < DialogInfoList.Count)
        {

            if (playContentByWord)
            {
                // Comparing with ParseColor output works because LateUpdate builds content.text
                // with the same markup; a fully typed line advances at once.
                if (ParseColor(DialogInfoList[currentDialogID].content).Equals(content.text))
                {
                    
                    content.text = string.Empty;
                    playContentByWord = false;
                    currentDialogID++;
                    PlayDialogByID(currentDialogID);
                    
                }
                else
                {
                    playContentByWord = false;
                    content.text = ParseColor(DialogInfoList[currentDialogID].content);


                }

            }
            else
            {
                
                // Clearing here is needed because PlayDialogByID does not clear content.text, and
                // LateUpdate appends to it.
                headSprite.spriteName = string.Empty;
                content.text = string.Empty;

                currentDialogID++;
                PlayDialogByID(currentDialogID);
            }
        }
        else
        {
            if (!ParseColor(DialogInfoList[currentDialogID].content).Equals(content.text))
            {
                
                content.text = ParseColor(DialogInfoList[currentDialogID].content);
                playContentByWord = false;
            }
            else
            {
                CloseDialog();
            }
        }

    }

    public void CloseDialogBT()
    {
        CloseDialog();
        SoundManager.PlaySFX(SoundManager.Load("clickItem"));
    }

    public void PlayNextDialogBT()
    {
        PlayNextDialog();
        SoundManager.PlaySFX(SoundManager.Load("clickItem"));
    }

    public void CloseDialog()
    {
        // Stops typing first, then restores the hidden UI. The skill bar set-up runs one frame
        // later from the coroutine, after the panel has been deactivated.
        playContentByWord = false;
        ShowAllHideStory();
        StartCoroutine(ActiveEAGSkill());
        
        uiPanel.gameObject.SetActive(false);
        
    }

    void LateUpdate()
    {
        if (!activeDialog) { return; }
        if (playContentByWord && Time.realtimeSinceStartup > lastInterval + updateInterval)
        {

            if (charIndex < DialogInfoList[currentDialogID].content.Length)
            {
                // '[' and ']' in the source become NGUI color tags, red and then dark red, so
                // bracketed text is highlighted. Example: "a[b]c" types as "a", "a[ff0000]",
                // "a[ff0000]b", and ends as "a[ff0000]b[330000]c".
                if (DialogInfoList[currentDialogID].content.Substring(charIndex, 1).Equals("["))
                {
                    content.text += "[ff0000]";
                }
                else if (DialogInfoList[currentDialogID].content.Substring(charIndex, 1).Equals("]"))
                {
                    content.text += "[330000]";
                }
                else
                {
                    content.text += DialogInfoList[currentDialogID].content.Substring(charIndex, 1);
                }
                charIndex++;
            }
            lastInterval = Time.realtimeSinceStartup;
        }

        // This is true only after an ID past the last row was requested. Such an ID is absent from
        // the list, so the dialog closes.
        if (currentDialogID > DialogInfoList.Count)
        {
            if (DialogInfoList.ContainsKey(currentDialogID) && !ParseColor(DialogInfoList[currentDialogID].content).Equals(content.text))
            {
                content.text = ParseColor(DialogInfoList[currentDialogID].content);
                playContentByWord = false;
            }
            else
            {
                CloseDialog();
            }
        }
    }
    /// <summary>
    /// Runs one frame after CloseDialog. In EAG mode only the three small magic buttons show, 100
    /// units apart from x = -430. In other modes every skill button is enabled, unless lastSelectID
    /// is 1 and Guide[0] is 0; in that case the buttons are left as they were.
    /// </summary>
    IEnumerator ActiveEAGSkill()
    {
        yield return null;
        switchObjWithStory[0].SetActive(true);
        if (GameControl.gameMode == _GameMode.EAG)
        {
            switchObjWithStory[0].transform.Find("MagicPanel/BMagic1").gameObject.SetActive(false);
            switchObjWithStory[0].transform.Find("MagicPanel/BMagic2").gameObject.SetActive(false);
            GameObject s1 = switchObjWithStory[0].transform.Find("MagicPanel/SMagic1").gameObject;
            GameObject s2 = switchObjWithStory[0].transform.Find("MagicPanel/SMagic2").gameObject;
            GameObject s3 = switchObjWithStory[0].transform.Find("MagicPanel/SMagic3").gameObject;

            s1.SetActive(true);
            s2.SetActive(true);
            s3.SetActive(true);

            s1.transform.localPosition = new Vector3(-430, 45, 0);
            s2.transform.localPosition = new Vector3(-330, 45, 0);
            s3.transform.localPosition = new Vector3(-230, 45, 0);
        }
        else
        {
            
            if (BigMapUI.lastSelectID == 1 && PlayerData._intance.Guide[0] == 0) { yield break;}
            
                ActiveAllSkillBar();
        }
    }

    void ActiveAllSkillBar()
    {
        switchObjWithStory[0].transform.Find("MagicPanel/BMagic1").gameObject.SetActive(true);
        switchObjWithStory[0].transform.Find("MagicPanel/BMagic2").gameObject.SetActive(true);
        switchObjWithStory[0].transform.Find("MagicPanel/SMagic1").gameObject.SetActive(true);
        switchObjWithStory[0].transform.Find("MagicPanel/SMagic2").gameObject.SetActive(true);
        switchObjWithStory[0].transform.Find("MagicPanel/SMagic3").gameObject.SetActive(true);
    }

    /// <summary>
    /// Every entry must be non-null here; ShowAllHideStory skips null entries, but this method does
    /// not.
    /// </summary>
    public void HideUIExceptStory()
    {
        foreach (GameObject g in switchObjWithStory)
        {
            g.SetActive(false);
        }
    }

    public void ShowAllHideStory()
    {
        foreach (GameObject g in switchObjWithStory)
        {
            if (g != null)
                g.SetActive(true);
        }
        ShowAllSpawnBt();

        CreateSubTite();
        // ShowNewTower runs 1.5 seconds later through Invoke, and it does nothing if the game is
        // paused at that moment.
        if (GameMainUI2._instance.EnableTowerPanel != null)
        {
            Invoke("ShowNewTower", 1.5f);

        }
        if (GameMainUI2._instance.DynamicGuide != null)
        {
            GameMainUI2._instance.DynamicGuide.SetActive(true);
        }

    }

    public void ShowAllSpawnBt()
    {
        foreach (GameObject g in SpawnManager.spawnManager.AllSpawnButton)
        {
            if (g != null)
                g.SetActive(true);
        }
    }

    public void CreateSubTite()
    {
        GameObject ui;
    }

    public void ShowNewTower()
    {
        if (Time.timeScale == 0)
        {
            
            return;
        }
        GameCircleMenu._instance.ClearAllButtons();
        GameCircleMenu._instance.menu.menuIsActive = false;
        GameMainUI2._instance.EnableTowerPanel.SetActive(true);
    }

    /// <summary>
    /// Builds the fully typed form of a line with the same bracket substitutions as LateUpdate, so
    /// the two can be compared to tell whether typing has finished. An empty input returns empty.
    /// </summary>
    private string ParseColor(string stringparse)
    {
        if (stringparse == string.Empty)
        {
            return string.Empty;
        }
        parsecolor = string.Empty;
        for (int i = 0; i < stringparse.Length; i++)
        {
            if (stringparse.Substring(i, 1).Equals("["))
            {
                parsecolor += "[ff0000]";
            }
            else if (stringparse.Substring(i, 1).Equals("]"))
            {
                parsecolor += "[330000]";
            }
            else
            {
               parsecolor += stringparse.Substring(i, 1);
            }
        }
        return parsecolor;
    }
}
