/*
 * Keeps this UI sprite over the screen position of a point three units above the target creep,
 * clamped 18 pixels inside the screen edges, and hides it when there is no target or the target is
 * inactive.
 */
using UnityEngine;

public class AttatchUIToEdge : MonoBehaviour
{
    public UnitCreep target;
    private UISprite sprite;
    private float x;
    private float y;

    private bool check = true;

    void Start()
    {
        sprite = GetComponent<UISprite>();
    }
    public void SetTarget(UnitCreep t)
    {
        target = t;
        if (t)
        {
            sprite.enabled = true;
        }
    }
    void Update()
    {
        if (target == null)
        {
            sprite.enabled = false;
            return;
        }
        // An inactive target is cleared, so the sprite stays hidden until SetTarget supplies a new
        // one.
        if (!target.thisObj.activeInHierarchy)
        {
            target = null;
            sprite.enabled = false;
            return;
        }
        sprite.enabled = true;
        if (Camera.main == null || UICamera.currentCamera == null)
        {
            return;
        }
        // The world point goes to viewport space through the main camera, then to pixels through
        // the UI camera.
        Vector3 viewport1 = Camera.main.WorldToViewportPoint(target.thisT.position + Vector3.up * 3);
        Vector3 screen = UICamera.currentCamera.ViewportToScreenPoint(viewport1);

        // Move _ui
        x = screen.x - Screen.width / 2;
        y = screen.y - Screen.height / 2; ;
        // Coordinates are measured from the screen centre, so with a width of 1920, x is clamped
        // to the range -942 to 942.
        if (x > Screen.width / 2 - 18)
        {
            x = Screen.width / 2 - 18;
        }
        if (x < -Screen.width / 2 + 18)
        {
            x = -Screen.width / 2 + 18;
        }
        if (y > Screen.height / 2 - 18)
        {
            y = Screen.height / 2 - 18;
        }
        if (y < -Screen.height / 2 + 18)
        {
            y = -Screen.height / 2 + 18;
        }
        transform.localPosition = new Vector3(x, y, 0);
    }
}
