/*
 * Builds the achievement grid at Start from AchievementManager's dictionary. It places one prefab
 * per item under DragPanel and hands each prefab its item to refresh.
 */
using UnityEngine;
using System.Collections.Generic;
public class AchievementsUIManager : MonoBehaviour {


    private GameObject AchievementClone;
    private Dictionary<int, AchievementItem> ACHIEVEMENTS_MAIN = new Dictionary<int, AchievementItem>();
    void Start()
    {
        ACHIEVEMENTS_MAIN = AchievementManager._instance.ACHIEVEMENTS_MAIN;
        foreach (int key in ACHIEVEMENTS_MAIN.Keys)
        {
            AchievementClone = (GameObject)Instantiate(Resources.Load("Achievement"));
            AchievementClone.transform.parent = transform.Find("Camera").Find("Anchor").Find("DragPanel").transform;

            // Two columns: even keys sit at x = -180 and odd keys at x = 180. Each pair drops 200
            // units from y = 45, so keys 2 and 3 sit at y = -155.
            AchievementClone.transform.localPosition = new Vector3(Mathf.Pow(-1, key) * -180, 45 - Mathf.FloorToInt(key / 2) * 200, -1);
            AchievementClone.transform.localScale = new Vector3(1f, 1f, 1f);

            AchievementClone.GetComponentInChildren<Achievement>().achievementitem = ACHIEVEMENTS_MAIN[key];
            AchievementClone.GetComponentInChildren<Achievement>().Refresh();
        }
    }
}
