// Stand-in for the Tower Defense Toolkit's GameControl: lives, gold, game mode and state, and the game-over event.
using System.Collections.Generic;
using UnityEngine;

public class GameControl : MonoBehaviour
{
    public delegate void GameOverHandler(bool win);

    // Raised once per battle: false when the lives run out, true when the last wave is cleared.
    public static event GameOverHandler onGameOverE;

    public static GameControl gameControl;
    public static _GameState gameState;
    public static _GameMode gameMode;

    // Inspector settings of the level scene.
    public _GameMode mode = _GameMode.Standard;
    public int playerLife = 20;
    public int startingResource = 300;
    public List<Unit> lifeUnits = new List<Unit>();

    // Range ring at the build point and the rally-point indicator (optional scene objects).
    public GameObject rangeIndicator;
    public GameObject rallyIndicator;

    private static int life;
    private static int gold;
    private static bool gameOver;

    void Awake()
    {
        gameControl = this;
        gameMode = mode;
        gameState = _GameState.Idle;
        life = playerLife;
        gold = startingResource;
        gameOver = false;
    }

    public static int GetPlayerLife()
    {
        return life;
    }

    public static int GetResourceVal(int id)
    {
        if (id == 0)
            return gold;
        return 0;
    }

    // A negative amount spends.
    public static void GainResource(int amount)
    {
        gold += amount;
    }

    public static void LoseLife(int n)
    {
        if (gameOver)
            return;

        life = Mathf.Max(0, life - n);
        if (life == 0)
            EndGame(false);
    }

    public static void EndGame(bool win)
    {
        if (gameOver)
            return;

        gameOver = true;
        if (onGameOverE != null)
            onGameOverE(win);
    }

    public static void ClearSelection()
    {
        if (UI.ui != null && UI.ui.currentSelectedTower != null)
        {
            UI.ui.currentSelectedTower = null;

            GameMainUI2 mainUI = (GameMainUI2)Object.FindObjectOfType(typeof(GameMainUI2));
            if (mainUI != null)
                mainUI.ShowUnitInfoPanel(false);
        }
    }

    public static List<Unit> GetLifeUnit()
    {
        if (gameControl == null)
            return new List<Unit>();
        return gameControl.lifeUnits;
    }

    public void ShowSpecificRange(Vector3 pos, float range, bool show)
    {
        if (rangeIndicator == null)
            return;

        rangeIndicator.transform.position = pos;
        rangeIndicator.transform.localScale = new Vector3(range * 2, 1, range * 2);
        rangeIndicator.SetActive(show);
    }

    public void PlayIndicatorAnim(bool on)
    {
        if (rallyIndicator != null)
            rallyIndicator.SetActive(on);
    }
}
