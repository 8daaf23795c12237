using System.Collections;
using UnityEngine;

/// <summary>
/// Persistent scene switcher made once by the title: fades out, loads the scene and fades back in.
/// isFading is true for the whole transition; a request made meanwhile is ignored.
/// </summary>
public class FadeAnim : MonoBehaviour
{
    public static FadeAnim _instance;

    public static bool isFading;

    public float fadeTime = 0.5f;

    public float slowFadeTime = 1f;

    void Awake()
    {
        _instance = this;
        isFading = false;
        DontDestroyOnLoad(gameObject);
    }

    public void FadeAnimToScene(string sceneName)
    {
        StartFade(sceneName, fadeTime);
    }

    public void FadeAnimSlowToScene(string sceneName)
    {
        StartFade(sceneName, slowFadeTime);
    }

    public void FadeReloadScene()
    {
        StartFade(Application.loadedLevelName, fadeTime);
    }

    void StartFade(string sceneName, float time)
    {
        if (isFading)
        {
            return;
        }
        isFading = true;
        StartCoroutine(Fade(sceneName, time));
    }

    /// <summary>
    /// Fades out for time, loads the scene, fades in for time. Counts real time, so a paused game
    /// (timeScale 0) still changes scene.
    /// </summary>
    IEnumerator Fade(string sceneName, float time)
    {
        yield return StartCoroutine(Wait(time));
        Application.LoadLevel(sceneName);
        yield return StartCoroutine(Wait(time));
        isFading = false;
    }

    IEnumerator Wait(float time)
    {
        float end = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
