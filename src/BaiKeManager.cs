/*
 * Runs the encyclopedia screen. Entries load from a persistent form file, created from tAsset on
 * first run, into baikeList keyed by row number. Two panels list them: enemies as IDs 1–39 and
 * friends as IDs 40–74. Each panel's entries are spawned the first time that panel is shown.
 * Clicking an entry reaches ShowBaikeItem through BaikeItemInformation, which fills the detail
 * labels, draws the picture in the active panel's sprite and moves that panel's cursor. Locked
 * entries show a lock overlay in the list and are ignored when clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One encyclopedia row; id is the form row index, and it also decides whether the entry is an
/// enemy (below 40) or a friend.
/// </summary>
public class BaiKeItem
{
	public int id;
	public string name;
	public string sSprite;
	public string bSprite;
	public string introduction;
	
	public int HP;
	public int attackSprite; //0-physical 1-magical 2-small sword 3-middle sword 4-large sword
	public int attack;
	public int armorSprite;//0-3 physical 4-7 magical 8-dun01 9-dun02
	public string armor; //descript
	public float moveSpeed;
	
	public bool locked;

    public string remind1;
    public string remind2;
}
public class BaiKeManager : MonoBehaviour {
	
	public static BaiKeManager _instance;
    public UIPanel enemyPanel;
    public UIPanel friendPanel;
    public UILabel name;
    [HideInInspector]
    public UISprite sSprite;
    public UISprite bSprite;
    public UISprite bSprite2;
    public UILabel introduction;
    public UILabel HP;
    public UISprite attackSprite;
    public UILabel attack;
    public UISprite armorSprite;
    public UILabel armor;
    public UILabel moveSpeed;
	public Transform enemycursor;
	public Transform friendcursor;
	
	
	[HideInInspector]
	public bool locked;

	
	public TextAsset tAsset;
	private Dictionary<int, BaiKeItem> baikeList;
	private int mCurrentBaike = 1;
	private BaiKeItem mAnimal;
	private OOFormArray form;
    public AudioClip clickA;
    public AudioClip closeA;
    public AudioClip resetA;
    private GameObject baikeClone;
    private string datapath;
    

    void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		bSprite2.enabled = false;
		datapath = Application.persistentDataPath + "/Baike.txt";
		// The form is copied only when the file is missing, so an existing Baike.txt is read as it
		// is and tAsset is used only on first run.
		if(!File.Exists(datapath))
		{
			form = OOFormArray.ReadFromTextAsset(tAsset);
			form.SaveFormFile(datapath);
		}
        if (baikeList == null)
        {

            baikeList = new Dictionary<int, BaiKeItem>();
            form = OOFormArray.ReadFromFile(datapath);
            // Row 0 is skipped and each later row i becomes entry i, so the row order in the file
            // fixes every ID the panels use.
            for (int i = 1; i < form.mRowCount; i++)
            {

                BaiKeItem animal = new BaiKeItem();
                form.SetCurrentRow(i);
                animal.id = i;
                animal.name = form.GetString(0);
                animal.sSprite = form.GetString(1);
                animal.bSprite = form.GetString(2);
                animal.introduction = form.GetString(3);

                // HP, attack, moveSpeed and locked are read by column name; the other fields are
                // read by position.
                animal.HP = form.GetInt("HP");
                animal.attackSprite = form.GetInt(5);
                animal.attack = form.GetInt("attack");
                animal.armorSprite = form.GetInt(7);
                animal.armor = form.GetString(8);
                animal.moveSpeed = form.GetFloat("moveSpeed");
                animal.locked = form.GetBool("locked");
                
                baikeList[i] = animal;
            }
        }

		ShowEnemyPanelFirst();
		
	}
	
	private void ShowEnemyPanel()
	{
        bSprite2.enabled = false;
        bSprite.enabled = true;
		enemyPanel.gameObject.SetActive(true);		
		friendPanel.gameObject.SetActive(false);
		// A panel with exactly one child has not been filled yet. After the spawn the count is
		// higher, so the entries are created only once.
		if (enemyPanel.transform.childCount == 1)
			SpwanBaikeItem(1, 40, enemyPanel.transform);
		ShowBaikeItem(baikeList[1]);
	}
    /// <summary>
    /// Used for the first display from Start. It leaves the sprite toggles as Start set them and
    /// passes playAudio false, so opening the screen makes no click sound.
    /// </summary>
    private void ShowEnemyPanelFirst()
    {
        enemyPanel.gameObject.SetActive(true);
        friendPanel.gameObject.SetActive(false);
        if (enemyPanel.transform.childCount == 1)
            SpwanBaikeItem(1, 40, enemyPanel.transform);
        ShowBaikeItem(baikeList[1],false);
    }
    private void SpwanBaikeItem(int firstId, int endId, Transform parentTransform)
    {
        // endId is exclusive; every index in [firstId, endId) must exist in baikeList or the lookup throws.
        for (int index = firstId; index < endId; index++)
        {
            baikeClone = (GameObject)Instantiate(Resources.Load("BaikeItem"));
            baikeClone.transform.parent = parentTransform;
            baikeClone.GetComponent<BaikeItemInformation>().baikeitem = baikeList[index];
            baikeClone.GetComponentsInChildren<UISprite>()[0].spriteName = baikeList[index].sSprite;
            // The second child sprite is the lock overlay, shown only for locked entries.
            baikeClone.GetComponentsInChildren<UISprite>()[1].enabled = baikeList[index].locked ? true : false;


            // Entries are spaced 135 units apart from x = -285, and the position is relative to
            // firstId, so both panels start at the same x.
            baikeClone.transform.localPosition = new Vector3(-285 + (index - firstId) * 135, 0, -1);
            baikeClone.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
    /// <summary>
    /// Mirrors ShowEnemyPanel for IDs 40–74 and draws the detail picture with bSprite2 instead of
    /// bSprite.
    /// </summary>
    private void ShowFriendPanel()
	{
        bSprite2.enabled = true;
        bSprite.enabled = false;
		enemyPanel.gameObject.SetActive(false);
		friendPanel.gameObject.SetActive(true);
		if (friendPanel.transform.childCount == 1)
			SpwanBaikeItem(40, 75, friendPanel.transform);
		ShowBaikeItem(baikeList[40]);
	}
	
	public void ShowBaikeItem(BaiKeItem baikeitem, bool playAudio = true)
	{
		// A locked entry changes nothing on screen and plays no sound.
		if(!baikeitem.locked)
		{
            name.text = baikeitem.name;
            if (bSprite.enabled)
            {
                bSprite.spriteName = baikeitem.bSprite;
                bSprite.MakePixelPerfect();
            }
            if (bSprite2.enabled)
            {
                bSprite2.spriteName = baikeitem.bSprite;
                bSprite2.MakePixelPerfect();
            }
            introduction.text = baikeitem.introduction;

            HP.text = baikeitem.HP.ToString();
            // Values 0 to 3 each pick their own icon; any other value, not only 4, falls through
            // to dao03.
            attackSprite.spriteName = baikeitem.attackSprite == 0 ? "Baike_wuliattack"
                                    : baikeitem.attackSprite == 1 ? "Baike_mofaattack"
                                    : baikeitem.attackSprite == 2 ? "dao01"
									: baikeitem.attackSprite == 3 ? "dao02":"dao03";
            attack.text = baikeitem.attack.ToString();
            // Ranges 0–3 and 4–7 share one icon each. 8 gives dun01, and any other value,
            // negatives included, gives dun02.
            armorSprite.spriteName = (baikeitem.armorSprite >= 0 && baikeitem.armorSprite <= 3) ? "Baike_wuliarmor"
                                    : (baikeitem.armorSprite >= 4 && baikeitem.armorSprite <= 7) ? "Baike_mofaarmor"
                                    : baikeitem.armorSprite == 8 ? "dun01" : "dun02";
            armor.text = baikeitem.armor;
            moveSpeed.text = baikeitem.moveSpeed.ToString();

            // The cursor x matches the list spacing. ID 1 gives -420 + 135 = -285, the first enemy
            // entry. ID 40 uses 40 - 39 = 1, so it also lands on -285.
            if(baikeitem.id<40)
			     enemycursor.localPosition = new Vector3( -420+ 135 * (baikeitem.id), 0, -10);
			else friendcursor.localPosition = new Vector3(-420 + 135 * (baikeitem.id - 39), 0, -10);
            if(playAudio)
            SoundManager.PlayCappedSFX(clickA, "clickItem");

            
        } 
		
	}
	
}
