// Stand-in for the radial menu plug-in's CircularMenu (customised): draws the buttons of its categories
// in a circle around its own position (viewport, y from the top) with IMGUI, and handles their presses.
using System.Collections.Generic;
using UnityEngine;

public class CircularMenu : MonoBehaviour
{
    public static CircularMenu _instance;

    public List<CircularMenuCategory> menuCategories;

    /// <summary>True while the menu is shown.</summary>
    public bool menuIsActive;

    /// <summary>True while the pointer is over a shown button.</summary>
    public bool mouseOverButtons;

    /// <summary>Distance, in pixels, from the menu centre to the button centres.</summary>
    public float radius = 90f;

    /// <summary>Button size in pixels.</summary>
    public Vector2 buttonSize = new Vector2(64f, 64f);

    /// <summary>Height in pixels of the cost label under a button.</summary>
    public float labelHeight = 20f;

    void Awake()
    {
        _instance = this;
    }

    public void ShowMenu()
    {
        menuIsActive = true;
        UpdateButtonsNumber();
    }

    public void HideMenu()
    {
        menuIsActive = false;
        mouseOverButtons = false;
    }

    /// <summary>Lays the buttons of every category out evenly on the circle, the first at the top.</summary>
    public void UpdateButtonsNumber()
    {
        List<CircularMenuButton> buttons = AllButtons();
        float cx = transform.position.x * Screen.width;
        float cy = transform.position.y * Screen.height;
        for (int i = 0; i < buttons.Count; i++)
        {
            double angle = System.Math.PI * 2 * i / buttons.Count - System.Math.PI / 2;
            float bx = cx + radius * (float)System.Math.Cos(angle) - buttonSize.x / 2f;
            float by = cy + radius * (float)System.Math.Sin(angle) - buttonSize.y / 2f;
            buttons[i].viewRectangle = new Rect(bx, by, buttonSize.x, buttonSize.y);
            buttons[i].labelRectangle = new Rect(bx, by + buttonSize.y, buttonSize.x, labelHeight);
        }
    }

    List<CircularMenuButton> AllButtons()
    {
        List<CircularMenuButton> list = new List<CircularMenuButton>();
        foreach (CircularMenuCategory c in menuCategories)
            list.AddRange(c.buttonList);
        return list;
    }

    void Update()
    {
        if (!menuIsActive)
            return;
        UpdateButtonsNumber();
        Vector3 m = Input.mousePosition;
        float gx = m.x;
        float gy = Screen.height - m.y;
        bool over = false;
        foreach (CircularMenuButton bt in AllButtons())
        {
            Rect r = bt.viewRectangle;
            if (gx >= r.x && gx < r.x + r.width && gy >= r.y && gy < r.y + r.height)
                over = true;
        }
        mouseOverButtons = over;
    }

    /// <summary>
    /// A button reads its name (its cost when it has none). Pressing a button that needs a confirmation and
    /// is not selected selects it; otherwise a pressable button is used.
    /// </summary>
    void OnGUI()
    {
        if (!menuIsActive)
            return;
        UpdateButtonsNumber();
        Color oldColor = GUI.color;
        foreach (CircularMenuButton bt in AllButtons())
        {
            // A build button keeps the default name and is told apart by its icon, so it shows the icon's name.
            string text = bt.name == "Button" && bt.lastTexture != null ? bt.lastTexture.name : (string.IsNullOrEmpty(bt.name) ? bt.btLabel : bt.name);
            GUI.color = bt.hilight;
            bool pressed = GUI.Button(bt.viewRectangle, text, bt.buttonStyle);
            GUI.color = oldColor;
            if (!string.IsNullOrEmpty(bt.btLabel) && text != bt.btLabel)
                GUI.Label(bt.labelRectangle, bt.btLabel);
            if (pressed)
            {
                if (bt.needConfirm && !bt.isSelected)
                    GameCircleMenu._instance.SelectOneButton(bt);
                else if (bt.canPress)
                    bt.Use();
                // The press may have changed or cleared the button list.
                break;
            }
        }
    }
}
