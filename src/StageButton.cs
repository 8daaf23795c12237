/*
 * Logs the level name on click, and loads that scene only when loadOnClick is set.
 */
using UnityEngine;

public class StageButton : MonoBehaviour {

    public bool loadOnClick;

    public string levelName = "noname";


    void OnClick() {
        Debug.Log("Loading level: " + levelName);
        if(loadOnClick)
        Application.LoadLevel(levelName);
    }

}
