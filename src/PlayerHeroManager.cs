/*
 * Runs one player hero and its avatar panel. After one frame, Start reads the chosen hero index
 * and calls SpawnHero. SpawnHero either hides the avatar for a negative index, with EAG mode
 * forcing -1, or wires the avatar widgets and spawns the hero from the pool at spawnPoint. Each
 * frame Update watches for the hero's death, schedules SpawnHero by Invoke after rebornTime, and
 * refreshes the HP bar, the selection marks and the dark refill fan. Update and SpawnHero share
 * hero, spawnPoint and respawnPending.
 */
using UnityEngine;
using System.Collections;

public class PlayerHeroManager : MonoBehaviour
{
    public static int selectID;

    public static PlayerHeroManager _instance=null;
    public int heroID;
    public GameObject[] HeroList;
    GameObject HeroAvatar;

    public string[] heroAvt;

    private UISlider hpSlider;
    public Transform spawnPoint;
    private UISprite blackFan;
    private GameObject selectFrame;
    private GameObject focus;

    public float rebornTime=10;
    [HideInInspector]
    private UnitHero hero;

    int heroDeadCount;

    private bool respawnPending;

    private float life;
    private float deadCountDown;


    void Awake()
    {
        _instance=this;
        heroDeadCount = 0;
    }

    private IEnumerator Start()
    {
        // Waits one frame, so the reads below run after every other object's Start of the first
        // frame.
        yield return null;
        selectID=(int)PlayerData._intance.selectedHero;
        HeroAvatar = GameMainUI2._instance.heroAvt;
        if (GameControl.gameMode == _GameMode.EAG)
        {
            selectID = -1;
        }
        SpawnHero();
    }

    public void SpawnHero()
    {
        // A negative index means no hero for this match: the avatar is hidden and hero stays null,
        // so Update does nothing.
        if (selectID < 0)
        {
            HeroAvatar.SetActive(false);
            return;
        }

        HeroAvatar.SetActive(true);
        HeroAvatar.transform.FindChild("Hero/Avt").GetComponent<UISprite>().spriteName = heroAvt[selectID];
        hpSlider = HeroAvatar.transform.FindChild("Slider").GetComponent<UISlider>();
        blackFan = HeroAvatar.transform.FindChild("Hero/Black").GetComponent<UISprite>();
        selectFrame = HeroAvatar.transform.FindChild("Hero/Select").gameObject;
        SetHeroAvt(false);
        // Only the first spawn stores the UnitHero; on later calls the spawned object is not read
        // and hero keeps its first reference.
        if (hero == null)
        {

            GameObject heroObj = ObjectPoolManager.Spawn(HeroList[selectID], spawnPoint.position, spawnPoint.rotation);
            hero = heroObj.GetComponent<UnitHero>();

        }
        else
        {
            ObjectPoolManager.Spawn(HeroList[selectID], spawnPoint.position, spawnPoint.rotation);
        }
        // After a death, spawnPoint holds the place the hero fell, so the hold position is reset
        // there.
        hero.unitHeroAttack.lastHoldPos = spawnPoint.position;

        focus = hero.transform.FindChild("Select").gameObject;
        respawnPending = false;
    }

    void Update()
    {
        if (hero != null)
        {
            if (hero.IsDead() && !respawnPending)
            {
                // Moving spawnPoint to the body makes the scheduled SpawnHero bring the hero back
                // where it died.
                spawnPoint.position = hero.thisT.position;
                // respawnPending stays true until SpawnHero runs, so one death schedules one respawn and
                // counts once.
                respawnPending = true;
                deadCountDown = rebornTime;
                Invoke("SpawnHero", rebornTime);
                heroDeadCount++;

                if (GameControl.gameMode == _GameMode.Boss)
                {
                    GameMainUI2._instance.ShowBossKill(heroDeadCount);
                }
            }
            hpSlider.sliderValue = hero.HPAttribute.HP / hero.HPAttribute.fullHP;
            selectFrame.SetActive(hero.Selecting);
            focus.SetActive(hero.Selecting);
            if (deadCountDown > 0)
            {
                // This equals deadCountDown / rebornTime, e.g. 4 s left of 10 gives a 0.4 fill,
                // shrinking to empty as the respawn nears.
                blackFan.fillAmount = 1-(rebornTime-deadCountDown)/rebornTime;
                // Snaps tiny remainders to zero so the fan ends fully clear.
                if (blackFan.fillAmount <= 0.01f)
                {
                    blackFan.fillAmount = 0f;
                }
                deadCountDown -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Forwards the button press only while a living hero exists.
    /// </summary>
    public void SelectHeroByClickBt()
    {
        if (hero != null && !hero.IsDead())
        {
            hero.unitHeroAttack.SelectHeroByClickBt();
        }
    }

    public void UnSelectHero()
    {
        if (hero!=null&&!hero.IsDead())
        {
            hero.Selecting = false;
        }

    }

    /// <summary>
    /// Greys the avatar portrait for a dead hero and restores white otherwise; SpawnHero resets it
    /// to white.
    /// </summary>
    void SetHeroAvt(bool dead)
    {
        if (dead)
        {
            HeroAvatar.transform.FindChild("Hero/Avt").GetComponent<UISprite>().color = Color.grey;
        }
        else
        {
            HeroAvatar.transform.FindChild("Hero/Avt").GetComponent<UISprite>().color = Color.white;
        }
    }
}
