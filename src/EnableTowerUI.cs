/*
 * When shown, clears the radial menu, plays a sound and activates levelToActive, unless a fade, a
 * pause or a camera sequence is under way; on level 1 it also slows time to 0.1 while open, and
 * Close restores 1 and hides the panel.
 */
using UnityEngine;

public class EnableTowerUI : MonoBehaviour
{

    public GameObject levelToActive;

    private float lastTimeScale = 1f;

    void OnEnable()
    {
        if (FadeAnim.isFading)
        {
            return;
        }
        if (Time.timeScale == 0)
        {
            return;
        }
        if (DynamicMovieCameraManager._instance.processing)
        {
            return;
        }
        GameCircleMenu._instance.ClearAllButtons();
        GameCircleMenu._instance.menu.menuIsActive = false;
        SoundManager.PlaySFX(SoundManager.Load("winShow"));
        if(levelToActive){
            levelToActive.SetActive(true);
        }
        if (BigMapUI.lastSelectID == 1)
        {
            Time.timeScale = 0.1f;
        }
    }

    void Close()
    {
        gameObject.SetActive(false);
        SoundManager.PlaySFX(SoundManager.Load("clickItem"));
        if (BigMapUI.lastSelectID == 1)
        {
            Time.timeScale = 1f;
        }
    }
}
