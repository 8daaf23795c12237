/*
 * Casts screen skills by tap. While usingSkill is set, a short click that lands off the UI
 * sphere-casts against the current item's castLayer. On a hit with the item prepared, the effect
 * for usingID spawns, the item goes on cooldown and consumable counts are saved to PlayerData.
 * Each unpaused frame, CalculateCD counts down timeCD per item and turns it into fill on the
 * cooldown circles. Start prewarms every item's effect and buff prefabs in the pool.
 */
using UnityEngine;
using System.Collections;

public class ScreenSkillManager : MonoBehaviour
{
    public static ScreenSkillManager _instance;

    public ScreenSkillItem[] items;
    public UISprite[] cdCircles; //0火龙1陷阱,2闪电球,3冰暴
    public GameObject[] icons;

    /// <summary>
    /// Consumable counts per CostItem: slot 0 is item 2, slot 1 is item 3 and slot 2 is item 1.
    /// </summary>
    [HideInInspector]
    public int[] slotCount = new int[3];
    //0陷阱,1 闪电球，2冰暴

    [HideInInspector]
    public int usingID = -1;

    [HideInInspector]
    public ScreenSkillSlot lastSlot;
    bool _usingSkill;
    [HideInInspector]
    public bool usingSkill
    {
        get { return _usingSkill; }
        set { _usingSkill = value; }
    }

    public string[] messageItems;

    MouseOrbit orb;
    Ray r;
    RaycastHit hit;

    bool swiped;
    float pressTime;

    void Awake()
    {
        _instance = this;
        orb = Camera.main.GetComponent<MouseOrbit>();       //主相机
    }

    void Start()
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].effectPrefab != null)
            {
                ObjectPoolManager.New(items[i].effectPrefab, 1);
            }
            if (items[i].buffPrefabs.Length > 0)
            {
                for (int j = 0; j < items[i].buffPrefabs.Length; j++)
                {
                    if (items[i].buffPrefabs[j] != null)
                    {
                        ObjectPoolManager.New(items[i].buffPrefabs[j], 1);
                    }
                }
            }

        }

    }
    /// <summary>
    /// Remaining cooldown per item id; CalculateCD reads ids 0 to 4, so items needs at least five
    /// entries.
    /// </summary>
    float[] timeCD = new float[5];

    void Update()
    {
        // A paused game takes no taps and its cooldowns don't advance.
        if (Time.timeScale == 0)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))pressTime = Time.time;

        if (Input.GetMouseButtonUp(0))
        {
            // Time.time is scaled, so scaling the limit keeps it at 0.15 s of real time. At
            // timeScale 2, a 0.1 s real press reads 0.2 against a limit of 0.3 and counts as a
            // tap; longer presses are drags and are ignored.
            if (Time.time - pressTime > 0.15f*Time.timeScale)
            {
                return;
            }
            if (usingSkill)
            {
                // Taps over a UI widget don't cast.
                if (UICamera.hoveredObject != null)
                {
                    return;
                }
                r = Camera.main.ScreenPointToRay(Input.mousePosition);
                // A radius-1 sphere cast out to 1000 units; the item must also be in its preparing
                // state to fire.
                if (Physics.SphereCast(r, 1f, out hit, 1000f, items[usingID].castLayer))
                {
                    if (items[usingID].preparing)
                    {
                        switch (usingID)
                        {
                            case 0: //火龙
                                ObjectPoolManager.Spawn(items[usingID].effectPrefab, hit.point + new Vector3(0, 20, 0), Quaternion.identity);
                                if (items[usingID].effectSfx != null)
                                {
                                    AudioManager.PlaySound(items[usingID].effectSfx, hit.point);
                                }
                                StartCoroutine(items[usingID].AOEDotUnit(hit.point, 4.5f, 0.1f, 3f, 46f, 0.5f));
                                break;
                            case 1:     //冰暴
                                ObjectPoolManager.Spawn(items[usingID].effectPrefab);
                                if (items[usingID].effectSfx != null)
                                {
                                    AudioManager.PlaySound(items[usingID].effectSfx, Vector3.zero);
                                }
                                // This case ignores the hit point for placement; the hit only
                                // decides whether the cast happens.
                                StartCoroutine(items[usingID].IceStorm(Vector3.zero, 150, 1f, 5f, 5f));
                                break;
                            case 2:     //陷阱
                                ObjectPoolManager.Spawn(items[usingID].effectPrefab, hit.point, Quaternion.identity);
                                if (items[usingID].effectSfx != null)
                                {
                                    AudioManager.PlaySound(items[usingID].effectSfx, hit.point);
                                }
                                break;
                            case 3: //闪电球
                                ObjectPoolManager.Spawn(items[usingID].effectPrefab, new Vector3(hit.point.x, 1, hit.point.z), Quaternion.identity);
                                if (items[usingID].effectSfx != null)
                                {
                                    AudioManager.PlaySound(items[usingID].effectSfx, hit.point);
                                }
                                StartCoroutine(items[usingID].EleckBall(hit.point, 3f, 0, 3f, 3f));
                                break;
                            case 4://冰霜
                                ObjectPoolManager.Spawn(items[usingID].effectPrefab, hit.point + new Vector3(0, 0.02f, 0), Quaternion.identity);

                                if (items[usingID].effectSfx != null)
                                {
                                    AudioManager.PlaySound(items[usingID].effectSfx, hit.point);
                                }
                                break;
                        }
                        // Only ids 0 and 4 flash their icon when the cooldown ends.
                        timeCD[usingID] = items[usingID].cooldown;
                        if (usingID == 4 || usingID == 0)
                        {
                            StartCoroutine(FlashOnce(items[usingID].cooldown,usingID));
                        }
                        usingSkill = false;
                        items[usingID].preparing = false;
                        items[usingID].avaliable = false;

                        // Spends a charge for consumables and saves before the item's own cooldown
                        // routine starts.
                        CostItem(usingID);
                        StartCoroutine(items[usingID].CoolDown());
                        UI.DisplayMessage(messageItems[0]);
                    }
                }
                else
                {
                    // On a miss the skill stays selected, so the player can tap again.
                    UI.DisplayMessage(messageItems[1]);
                }

                TouchCamera.Swiping = false;
            }

        }

        CalculateCD();
    }

    /// <summary>
    /// After cd seconds, shows the icon's sibling "glow" object for 0.3 s.
    /// </summary>
    IEnumerator FlashOnce(float cd,int id)
    {
        yield return new WaitForSeconds(cd);
        icons[id].transform.parent.Find("glow").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        icons[id].transform.parent.Find("glow").gameObject.SetActive(false);
    }

    /// <summary>
    /// Ids 2, 3 and 1 each lower one count, fill their circle to full and mirror the count to
    /// PlayerData and the label. Any other id only triggers the save.
    /// </summary>
    void CostItem( int id)
    {
        switch (id)
        {
            case 2:
                slotCount[0]--;
                cdCircles[1].fillAmount = 1;
                PlayerData._intance.skillItem["trap"] = slotCount[0];
                GameMainUI2._instance.trapLabel.text = slotCount[0].ToString();
                break;
            case 3:
                slotCount[1]--;
                cdCircles[2].fillAmount = 1;

                PlayerData._intance.skillItem["eleck"] = slotCount[1];
                GameMainUI2._instance.eleckLabel.text = slotCount[1].ToString();
                break;
            case 1: 
                slotCount[2]--;
                cdCircles[3].fillAmount = 1;

                PlayerData._intance.skillItem["storm"] = slotCount[2];
                GameMainUI2._instance.stormLabel.text = slotCount[2].ToString();
                break;
        }
        PlayerData._intance.SavePlayerData();
    }

    /// <summary>
    /// Each circle's fill is timeCD / cooldown, clamped at 0, e.g. 5 s left of 20 gives 0.25.
    /// Circle 0 shows item 0, circle 1 item 2, circle 2 item 3, circle 3 item 1 and circle 4 item
    /// 4.
    /// </summary>
    void CalculateCD()
    {
        if (timeCD[0] > 0)
        {
            timeCD[0] -= Time.deltaTime;
        }
        else
        {
            timeCD[0] = 0;
        }
        cdCircles[0].fillAmount = 1 - (items[0].cooldown - timeCD[0]) / items[0].cooldown;
        if (cdCircles[0].fillAmount < 0)
        {
            cdCircles[0].fillAmount = 0;
        }
        //4
        if (timeCD[4] > 0)
        {
            timeCD[4] -= Time.deltaTime;
        }
        else
        {
            timeCD[4] = 0;
        }
        cdCircles[4].fillAmount = 1 - (items[4].cooldown - timeCD[4]) / items[4].cooldown;
        if (cdCircles[4].fillAmount < 0)
        {
            cdCircles[4].fillAmount = 0;
        }
        //2
        if (slotCount[0] > 0)
        {
            if (timeCD[2] > 0)
            {
                timeCD[2] -= Time.deltaTime;
            }
            else
            {
                timeCD[2] = 0;
            }
            cdCircles[1].fillAmount = 1 - (items[2].cooldown - timeCD[2]) / items[2].cooldown;
            if (cdCircles[1].fillAmount < 0)
            {
                cdCircles[1].fillAmount = 0;
            }
        }
        //3
        if (slotCount[1] > 0)
        {
            if (timeCD[3] > 0)
            {
                timeCD[3] -= Time.deltaTime;
            }
            else
            {
                timeCD[3] = 0;
            }
            cdCircles[2].fillAmount = 1 - (items[3].cooldown - timeCD[3]) / items[3].cooldown;
            if (cdCircles[2].fillAmount < 0)
            {
                cdCircles[2].fillAmount = 0;
            }
        }
        //1
        if (slotCount[2] > 0)
        {
            if (timeCD[1] > 0)
            {
                timeCD[1] -= Time.deltaTime;
            }
            else
            {
                timeCD[1] = 0;
            }
            cdCircles[3].fillAmount = 1 - (items[1].cooldown - timeCD[1]) / items[1].cooldown;
             if (cdCircles[3].fillAmount < 0)
            {
                cdCircles[3].fillAmount = 0;
            }
        }

    }

    /// <summary>
    /// Clears the prepared state on every item, so no later tap can fire one.
    /// </summary>
    public void ReSetAllItems()
    {
        for (int i = 0; i < items.Length; i++)
        {

            items[i].preparing = false;
        }
    }
}
