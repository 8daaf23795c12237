// Stand-in for the Tower Defense Toolkit's UI: pause, on-screen messages and tapping towers and build platforms.
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour
{
    public static UI ui;

    // The last messages shown, oldest first.
    public static List<string> messages = new List<string>();

    public UnitTower currentSelectedTower;

    // Seconds (real time) a message stays on screen.
    public float messageTime = 3f;

    private static float lastMessageTime = -100f;

    private bool paused;
    private float timeScaleBeforePause = 1f;

    void Awake()
    {
        ui = this;
        messages.Clear();
        lastMessageTime = -100f;
    }

    public void TogglePause()
    {
        if (!paused)
        {
            timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = timeScaleBeforePause;
        }
        paused = !paused;
    }

    public static void DisplayMessage(string msg)
    {
        messages.Add(msg);
        if (messages.Count > 5)
            messages.RemoveAt(0);
        lastMessageTime = Time.realtimeSinceStartup;
    }

    void OnGUI()
    {
        if (Time.realtimeSinceStartup - lastMessageTime > messageTime)
            return;

        for (int i = 0; i < messages.Count; i++)
            GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height - 60 - 25 * (messages.Count - i), 400, 25), messages[i]);
    }

    // A tap selects a built tower (tower menu and info panel) or a build platform (build menu);
    // anywhere else clears the selection.
    void Update()
    {
        if (!Input.GetMouseButtonDown(0))
            return;

        if (CircularMenu._instance != null && CircularMenu._instance.mouseOverButtons)
            return;

        // The barracks reads this tap as its rally point.
        if (UnitHeroTower.SettingRallyPoint)
            return;

        GameCircleMenu menu = GameCircleMenu._instance;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, -1))
        {
            UnitTower tower = hit.collider.GetComponent<UnitTower>();
            if (tower != null && tower.IsBuilt())
            {
                SelectTower(tower);
                return;
            }

            PlatformTD platform = hit.collider.GetComponent<PlatformTD>();
            if (platform != null)
            {
                GameControl.ClearSelection();
                BuildManager.SetBuildPoint(platform);
                if (menu != null)
                    menu.UpdateBuildCircleMenu();
                return;
            }
        }

        GameControl.ClearSelection();
        if (menu != null)
            menu.HideBuildMenu();
    }

    void SelectTower(UnitTower tower)
    {
        currentSelectedTower = tower;

        List<string> entries = new List<string>();
        if (!tower.IsLevelCapped())
            entries.Add("U");

        // Level jumps as far as the tower has button textures for them.
        Texture2D[] jumpTex = tower.GetCurrentStat().overrideLevelActiveTex;
        int jumps = 0;
        for (int n = tower.GetLevel() + 2; n <= tower.maxLevel; n++)
        {
            if (jumpTex == null || jumps >= jumpTex.Length)
                break;
            entries.Add("U+" + n);
            jumps++;
        }

        entries.Add("S");
        if (tower.towerClass == _TowerClass.Barrack)
            entries.Add("R");

        if (GameCircleMenu._instance != null)
            GameCircleMenu._instance.UpdateTowerCircleMenu(tower, entries);

        // Tapping the open tower again closes its menu and clears the selection.
        GameMainUI2 mainUI = (GameMainUI2)Object.FindObjectOfType(typeof(GameMainUI2));
        if (mainUI != null && currentSelectedTower == tower)
            mainUI.ShowUnitInfoPanel(true, tower);
    }
}
