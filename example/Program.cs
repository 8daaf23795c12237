using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does what the Unity player does for the game's first scene: sets the data folder, builds the title
/// scene as it is saved (the persistent switch prefab, the title screen), loads it, runs frames and
/// sends each click named on the command line as the button's UIButtonMessage would.
/// Usage: dotnet run --project example -- [PressSFXBt|PressMusicBt|ShowInfo|NewGame|BeginButton|QuitGame ...]
/// </summary>
public static class Program
{
    static TitleUI title;

    public static void Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "td-example-data");
        Host.Reset(data);
        Host.RegisterScene("Title", BuildTitle);
        Host.RegisterScene("WorldMap", () => new GameObject("WorldMap"));
        Application.LoadLevel("Title");
        Host.RunFrames(1);
        // The title's intro shows the check object once the first frame has run.
        title.checkFire.SetActive(true);
        Host.RunFrames(5);
        Print("start");
        foreach (string click in args)
        {
            GameObject button = new GameObject(click);
            bool titleButton = click == "BeginButton" || click == "NewGame" || click == "QuitGame";
            string handler = titleButton ? "TitleButtonClick" : click;
            title.gameObject.SendMessage(handler, button, SendMessageOptions.DontRequireReceiver);
            Host.RunFrames(45);
            Print(click);
        }
    }

    static void Print(string step)
    {
        Console.WriteLine(step + ": scene " + Application.loadedLevelName
            + ", SFX muted " + GameMainUI2.globalMuteSFX + ", music muted " + GameMainUI2.globalMuteBGM
            + ", gems " + PlayerData._intance.gems
            + (title != null && title.infoPanel.activeSelf ? ", info shown" : "")
            + (Host.QuitRequested ? ", quit asked" : ""));
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.SetActive(active);
        return g;
    }

    static void BuildTitle()
    {
        // The switch prefab: an asset, so it sits under an inactive holder and wakes only as a clone.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject sw = Child(prefabs, "Switch", true);
        sw.AddComponent<FadeAnim>();
        sw.AddComponent<DA_AdMob>().bSfx = sw.AddComponent<AudioSource>();
        PlayerData pd = Child(sw, "PlayerData", true).AddComponent<PlayerData>();
        pd.tasset = new TextAsset(File.ReadAllText(Path.Combine(Host.ResourcesFolder, "PlayerData.txt")));
        pd.fpath = "player.dat";
        pd.commondata = "example-key";

        GameObject ui = new GameObject("TitleUI");
        ui.SetActive(false);
        title = ui.AddComponent<TitleUI>();
        title.switchPrefab = sw;
        title.crossSFX = Child(ui, "CrossSFX", false);
        title.crossBGM = Child(ui, "CrossBGM", false);
        title.infoPanel = Child(ui, "InfoPanel", false);
        title.input = Child(ui, "Input", true).AddComponent<UIInput>();
        title.wwwInfo = Child(ui, "WWWInfo", true).AddComponent<UILabel>();
        title.jbLabel = Child(ui, "JBLabel", false);
        title.jbLabel.AddComponent<UILabel>();
        title.initLabel = Child(ui, "InitLabel", true);
        title.newGameBt = Child(ui, "NewGame", false);
        title.exitGameBt = Child(ui, "QuitGame", false);
        title.checkFire = Child(ui, "CheckFire", false);
        title.msgInfo = new string[14];
        title.msgInfo[0] = "Enter a code";
        title.msgInfo[13] = "This save was copied from another device.";
        ui.SetActive(true);
    }
}
