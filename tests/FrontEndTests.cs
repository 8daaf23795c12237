/*
 * Runs the game's front-end screens headlessly and checks what each one does to the save, the
 * static flags and the loaded scene. Each test resets the shared statics, builds a screen's object
 * tree while it is inactive, fills its inspector fields, and only then activates it so its startup
 * code sees a complete screen. Clicks go through SendMessage with a sender object named like the
 * pressed button, and frames advance through Host. Saves go through a persistent PlayerData on a
 * shared file, and Reload reads that file back to prove what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Front-end jobs (title, world map, level detail, hero hall, tutorials, scene changes, ads), each
/// built as the game joins it: the persistent switch object, the screen's objects and inspector
/// fields, frames and clicks sent as UIButtonMessage / NGUI's camera would.
/// </summary>
public class FrontEndTests
{
    /// <summary>
    /// World directory from TestSupport.NewWorld; Job03 passes it to Host.Reset to simulate a
    /// second launch on the same save and prefs.
    /// </summary>
    string dir;
    /// <summary>
    /// Title screen built by the registered "Title" scene; set each time that scene loads, so it
    /// always points at the newest one.
    /// </summary>
    TitleUI title;

    public FrontEndTests()
    {
        // Static flags outlive a single test, so every one a job reads or asserts is put back to
        // its starting value here.
        dir = TestSupport.NewWorld();
        GameMainUI2.globalMuteSFX = false;
        GameMainUI2.globalMuteBGM = false;
        SoundManager.sfxMuted = false;
        SoundManager.musicMuted = false;
        BigMapUI.lastSelectID = -1;
        BigMapUI.lastSelectScene = string.Empty;
        LevelDetailUI.LevelHardFactor = 1f;
        DA_AdMob.WaitCheck = true;
        TitleUI.JBreaked = false;
        Time.timeScale = 1f;
    }

    // ---- scene building ----

    static bool Shown(GameObject g, string path = null)
    {
        // Uses the object itself when path is null, otherwise a descendant found by path; a wrong
        // path makes Find return null and throws. Reads activeSelf, so a shown child under a
        // hidden parent still counts as shown.
        return (path == null ? g.transform : g.transform.Find(path)).gameObject.activeSelf;
    }

    /// <summary>The shipped save template with lines replaced: "Key\tvalues" replaces the first line keyed Key.</summary>
    static TextAsset Save(params string[] edits)
    {
        // Split on '\n' only, so any '\r' stays on the end of each line and Join restores the text
        // unchanged apart from the edits.
        List<string> lines = new List<string>(TestSupport.ResourceText("PlayerData").text.Split('\n'));
        foreach (string edit in edits)
        {
            string key = edit.Split('\t')[0];
            // Keys compare on the trimmed first tab field, so only the first line keyed Key is
            // replaced; if no line matches, i is -1 and the indexer throws.
            int i = lines.FindIndex(l => l.Trim().Split('\t')[0] == key);
            // Keeps whatever precedes the key on the old line, such as indentation, and swaps the
            // rest; "  Gems\t0" with edit "Gems\t7" becomes "  Gems\t7".
            lines[i] = lines[i].Substring(0, lines[i].IndexOf(key)) + edit;
        }
        return new TextAsset(string.Join("\n", lines));
    }

    /// <summary>
    /// The title's switch prefab: FadeAnim and DA_AdMob on the root, a "PlayerData" child. Kept
    /// under an inactive holder, as a prefab asset wakes nothing until it is cloned.
    /// </summary>
    static GameObject SwitchPrefab(TextAsset save)
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        // Active itself but under an inactive parent, so the clone made by Instantiate, which has
        // no parent, wakes at once.
        GameObject sw = Go("Switch", holder);
        sw.AddComponent<FadeAnim>();
        DA_AdMob ad = sw.AddComponent<DA_AdMob>();
        ad.bSfx = sw.AddComponent<AudioSource>();
        PlayerData pd = Add<PlayerData>(sw, "PlayerData");
        pd.tasset = save;
        pd.fpath = "save.dat";
        // Same path and key as Reload, so a later PlayerData opens the very file this one writes.
        pd.commondata = "frontend-key";
        return sw;
    }

    /// <summary>The persistent switch as the title leaves it, with the save loaded.</summary>
    static PlayerData Persistent(TextAsset save)
    {
        // The clone is renamed "SwitchControl", the name Job01 looks up; one frame lets its
        // PlayerData load the save and set the static instance returned below.
        UnityEngine.Object.Instantiate(SwitchPrefab(save)).name = "SwitchControl";
        Host.RunFrames(1);
        return PlayerData._intance;
    }

    /// <summary>The save as a fresh PlayerData reads it from the file.</summary>
    static PlayerData Reload()
    {
        PlayerData pd = new GameObject("Reload").AddComponent<PlayerData>();
        // Gets the unedited template; the values asserted afterwards therefore come from the file,
        // not from edits.
        pd.tasset = Save();
        pd.fpath = "save.dat";
        pd.commondata = "frontend-key";
        Host.RunFrames(1);
        return pd;
    }

    static void Scenes(params string[] names)
    {
        foreach (string name in names)
        {
            // Each registered builder makes an empty object named "Scene " plus the name, which
            // Job09 finds after a reload to prove the scene was built again.
            string n = name;
            Host.RegisterScene(n, () => new GameObject("Scene " + n));
        }
    }

    /// <summary>Frames until the fade has loaded a scene and finished.</summary>
    static void Fade()
    {
        // A fixed frame count for a normal fade; Job09's slow fade needs 80 frames, so it counts
        // its own.
        Host.RunFrames(45);
    }

    static void Click(Component screen, string handler, string button = "Button")
    {
        // UIButtonMessage hands the clicked object to the handler, so a fresh object named like
        // the button stands in for it; handlers that branch on the sender's name, such as
        // TitleButtonClick with "NewGame" or SetCurrentHero with "Item2", get that name. A missing
        // handler is ignored rather than failing, and each call leaves one more object in the
        // scene.
        screen.gameObject.SendMessage(handler, new GameObject(button), SendMessageOptions.DontRequireReceiver);
        Host.RunFrames(2);
    }

    void BuildTitle(TextAsset save)
    {
        GameObject ui = new GameObject("TitleUI");
        // Held inactive until every field below is set, so TitleUI's startup code never sees a
        // null field.
        ui.SetActive(false);
        title = ui.AddComponent<TitleUI>();
        title.switchPrefab = SwitchPrefab(save);
        title.crossSFX = Hidden("SFXBt/cross", ui);
        title.crossBGM = Hidden("MusicBt/cross", ui);
        title.infoPanel = Hidden("Info", ui);
        title.input = Add<UIInput>(ui, "Code/Input");
        title.wwwInfo = Add<UILabel>(ui, "Code/Info");
        title.jbLabel = Hidden("JB", ui);
        title.jbLabel.AddComponent<UILabel>();
        title.initLabel = Go("Init", ui);
        title.newGameBt = Hidden("NewGame", ui);
        title.exitGameBt = Hidden("QuitGame", ui);
        title.checkFire = Hidden("CheckFire", ui);
        // Fourteen messages "msg0" to "msg13"; the jobs compare label text against these strings
        // to tell which message the title picked.
        title.msgInfo = new string[14];
        for (int i = 0; i < 14; i++)
        {
            title.msgInfo[i] = "msg" + i;
        }
        ui.SetActive(true);
    }

    /// <summary>Loads the title scene; its intro shows checkFire after the first frame.</summary>
    void StartTitle(TextAsset save)
    {
        // Application.LoadLevel("Title") runs this builder, which also makes a new switch prefab
        // from the given save. WorldMap is registered so NewGame has a scene to fade to.
        Host.RegisterScene("Title", () => BuildTitle(save));
        Scenes("WorldMap");
        Application.LoadLevel("Title");
        Host.RunFrames(1);
        // Set by hand after the first frame, standing for the title intro that would show
        // checkFire.
        title.checkFire.SetActive(true);
        Host.RunFrames(2);
    }

    BigMapUI BuildMap()
    {
        GameObject root = new GameObject("BigMapUI");
        root.SetActive(false);
        BigMapUI map = root.AddComponent<BigMapUI>();
        // Fifteen level nodes Level1 to Level15, each with hidden Points, arrow, Stars, a flag
        // sprite and flags flag1 to flag3, are the paths BigMapUI and Job06 read.
        for (int i = 1; i <= 15; i++)
        {
            GameObject level = Go("MainPanel/Level" + i, root);
            Hidden("Points", level);
            Hidden("Points/arrow", level);
            Hidden("Stars", level);
            Hidden("Stars/flag", level).AddComponent<UISprite>();
            for (int f = 1; f <= 3; f++)
            {
                Hidden("Stars/flag" + f, level);
            }
        }
        map.guideParent = Go("Guides", root);
        map.techGuide = GuideFor("Tech", root);
        map.shopGuide = GuideFor("Shop", root);
        map.heroGuide = GuideFor("Hero", root);
        // A hidden NewHero marker under the hero guide's button, alongside the hint that GuideFor
        // adds.
        Hidden("Guides/Hero/HeroBt/NewHero", root);
        map.techHint = HintFor("TechHint", root);
        map.heroHint = HintFor("HeroHint", root);
        map.shopHint = HintFor("ShopHint", root);
        // Each bar button holds a GoToScene to its scene with an Icon sprite beneath; the field
        // gets the icon, so tests reach the GoToScene through transform.parent.
        map.shopBt = ButtonSprite("ShopBt", "Shop", root);
        map.heroBt = ButtonSprite("HeroBt", "HeroHall", root);
        map.techBt = ButtonSprite("TechBt", "Tech", root);
        map.crossSFX = Hidden("SFXBt/cross", root);
        map.crossBGM = Hidden("MusicBt/cross", root);
        root.SetActive(true);
        return map;
    }

    static GameObject GuideFor(string name, GameObject root)
    {
        // Hidden guide under "Guides", holding "<name>Bt/Hint/BKNo"; Job06 reads that label under
        // the tech guide as "TechBt/Hint/BKNo".
        GameObject g = Hidden("Guides/" + name, root);
        Hidden(name + "Bt/Hint", g);
        Add<UILabel>(g, name + "Bt/Hint/BKNo");
        return g;
    }

    static GameObject HintFor(string name, GameObject root)
    {
        // Bar hints hang under "Bar" next to the buttons, with their number label directly beneath
        // as "BKNo".
        GameObject g = Hidden("Bar/" + name, root);
        Add<UILabel>(g, "BKNo");
        return g;
    }

    static UISprite ButtonSprite(string name, string scene, GameObject root)
    {
        Add<GoToScene>(root, "Bar/" + name).ToScene = scene;
        return Add<UISprite>(root, "Bar/" + name + "/Icon");
    }

    // ---- jobs ----

    [Fact]
    public void Job01_TitleStartsUp()
    {
        // Stored before the title starts, so the title must read the music-off flag from prefs:
        // crossBGM shows and music is muted, while SFX, never stored, stays on.
        PlayerPrefs.SetInt("_DA_BGM_", 1);
        // The banner is shown first so the later assertion proves that starting the title hides
        // it.
        admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_RIGHT, 0);
        StartTitle(Save("Gems\t7"));

        Assert.NotNull(GameObject.Find("SwitchControl"));
        Assert.Equal(7, (int)PlayerData._intance.gems);
        Assert.True(title.newGameBt.activeSelf && title.exitGameBt.activeSelf);
        Assert.True(title.crossBGM.activeSelf && !title.crossSFX.activeSelf);
        Assert.True(SoundManager.musicMuted);
        Assert.False(DA_AdMob.WaitCheck);
        Assert.False(admob.Admob.Instance().bannerShown);
        Assert.False(title.jbLabel.activeSelf);

        // Back on the title the switch is not made again.
        Application.LoadLevel("Title");
        Host.RunFrames(2);
        // After a second load of Title only one FadeAnim exists, so the switch is made only when
        // none is present.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<FadeAnim>());
    }

    [Fact]
    public void Job02_CopiedSaveIsZeroedOnTitle()
    {
        // A device line that does not match marks the save as copied; the title shows msg13, and
        // the zeroed gems and skill points reach the file. illegalSave is static, so it still
        // reads true after Reload.
        StartTitle(Save("device\tanother-phone", "Gems\t500", "RemainSkillPoint\t40"));

        Assert.True(PlayerData.illegalSave);
        Assert.True(title.jbLabel.activeSelf);
        Assert.Equal("msg13", title.jbLabel.GetComponent<UILabel>().text);
        PlayerData saved = Reload();
        Assert.Equal(0, (int)saved.gems);
        Assert.Equal(0, (int)saved.remainSkillPoint);
        Assert.True(PlayerData.illegalSave);
    }

    [Fact]
    public void Job03_SoundSwitchesAreKept()
    {
        StartTitle(Save());
        // The SFX switch sets both static mute flags, shows the cross, and writes 1 to the
        // "_DA_SFX_" pref.
        Click(title, "PressSFXBt");
        Assert.True(GameMainUI2.globalMuteSFX && SoundManager.sfxMuted && title.crossSFX.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("_DA_SFX_"));

        BigMapUI map = BuildMap();
        Host.RunFrames(2);
        // A map built later takes its crosses from the current flags, with no click of its own.
        Assert.True(map.crossSFX.activeSelf);
        Click(map, "PressMusicBt");
        Assert.True(GameMainUI2.globalMuteBGM && SoundManager.musicMuted && map.crossBGM.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("_DA_BGM_"));

        // The next start of the game reads both flags back.
        Host.Reset(dir);
        // Only the GameMainUI2 flags are cleared here; the title must bring the SFX and music
        // state back from the prefs that survived Host.Reset.
        GameMainUI2.globalMuteSFX = false;
        GameMainUI2.globalMuteBGM = false;
        StartTitle(Save());
        Assert.True(title.crossSFX.activeSelf && title.crossBGM.activeSelf);
        Assert.True(SoundManager.sfxMuted && SoundManager.musicMuted);
    }

    [Fact]
    public void Job04_GemCodeRedeemsOnce()
    {
        string code = "ABCDEFGHIJKLMNOPQR";
        using (GemCodeServer server = new GemCodeServer(new Dictionary<string, int> { { code, 25 } }))
        {
            // The value takes the form "prefix=base" and sends requests under that prefix to the
            // local GemCodeServer, which knows one code worth 25 gems.
            Environment.SetEnvironmentVariable("WWW_URL_MAP", "https://gemcodes.example/=" + server.baseUrl);
            StartTitle(Save("Gems\t3"));

            // An empty entry and the text "msg0" both give msg1, a five-letter code gives msg2,
            // and only codes the server answers change the gems.
            Assert.Equal("msg1", Submit(""));
            Assert.Equal("msg1", Submit("msg0"));
            Assert.Equal("msg2", Submit("SHORT"));
            // The lower-case form is accepted, so case is folded before sending. The label joins
            // msg8, the 25 gems and msg9, and the 25 gems take the count from 3 to 28.
            Assert.Equal("msg825msg9", Submit(code.ToLower()));
            Assert.Equal(28, (int)PlayerData._intance.gems);
            Assert.Equal("msg7", Submit(code));
            Assert.Equal("msg6", Submit("ZZZZZZZZZZZZZZZZZZ"));
            // With the network unreachable the title shows msg4 at once, and Reload proves the 28
            // gems were saved after the one good redeem.
            Host.SetReachability(NetworkReachability.NotReachable);
            Assert.Equal("msg4", Submit(code));
            Assert.Equal(28, (int)Reload().gems);
        }
        // Cleared afterwards so later tests send requests to their normal URLs.
        Environment.SetEnvironmentVariable("WWW_URL_MAP", null);
    }

    string Submit(string code)
    {
        title.input.text = code;
        Click(title, "SubmitGemCode");
        // msg3 stays on the label while a request is in flight. This waits up to 500 rounds of 10
        // ms, about 5 seconds, sleeping so the server thread can answer between frames, and then
        // returns whatever the label shows.
        for (int i = 0; i < 500 && title.wwwInfo.text == "msg3"; i++)
        {
            Thread.Sleep(10);
            Host.RunFrames(1);
        }
        return title.wwwInfo.text;
    }

    [Fact]
    public void Job05_TitleButtons()
    {
        StartTitle(Save());
        // ShowInfo toggles the info panel, so two clicks leave it hidden again.
        Click(title, "ShowInfo");
        Assert.True(title.infoPanel.activeSelf);
        Click(title, "ShowInfo");
        Assert.False(title.infoPanel.activeSelf);

        // The sender's name picks the action: "QuitGame" asks the host to quit, while "NewGame"
        // starts a fade that ends on WorldMap with the save still loaded.
        Click(title, "TitleButtonClick", "QuitGame");
        Assert.True(Host.QuitRequested);

        Click(title, "TitleButtonClick", "NewGame");
        Assert.True(FadeAnim.isFading);
        Fade();
        Assert.Equal("WorldMap", Application.loadedLevelName);
        Assert.False(FadeAnim.isFading);
        Assert.NotNull(PlayerData._intance);
    }

    [Fact]
    public void Job06_WorldMapShowsProgress()
    {
        // CurrentLevel 2 opens Level2 but not Level3. The other edits decide the shop button's
        // state, the stars left to spend and the flags on Level1, as checked below.
        Persistent(Save("CurrentLevel\t2", "Level1\t3\t1\t0\t0", "level\t1", "RemainSkillPoint\t5"));
        BigMapUI map = BuildMap();
        Host.RunFrames(2);

        Assert.True(Shown(map.gameObject, "MainPanel/Level2"));
        Assert.False(Shown(map.gameObject, "MainPanel/Level3"));
        // The shop button changes to the "ShopBtW" sprite and loses its GoToScene, while the tech
        // button keeps its own.
        Assert.Equal("ShopBtW", map.shopBt.spriteName);
        Assert.Null(map.shopBt.transform.parent.GetComponent<GoToScene>());
        Assert.NotNull(map.techBt.transform.parent.GetComponent<GoToScene>());
        Assert.Equal(3, (int)PlayerData._intance.remainStars);
        // The remaining-star count the map works out is also written to the file, as Reload reads
        // back 3.
        Assert.Equal(3, (int)Reload().remainStars);
        Assert.True(map.techGuide.activeSelf);
        Assert.Equal("3", map.techGuide.transform.Find("TechBt/Hint/BKNo").GetComponent<UILabel>().text);
        Assert.False(map.heroHint.activeSelf);
        Assert.True(Shown(map.gameObject, "MainPanel/Level1/Stars/flag3"));
        Assert.Equal("flag0", map.transform.Find("MainPanel/Level1/Stars/flag").GetComponent<UISprite>().spriteName);
        Assert.False(Shown(map.gameObject, "MainPanel/Level2/Stars"));
    }

    [Fact]
    public void Job07_OpenLevel()
    {
        Persistent(Save("CurrentLevel\t5"));
        BigMapUI map = BuildMap();
        Scenes("Story", "LevelDetail");
        Host.RunFrames(2);

        // OpenLevel takes the level node as its argument. Level1 fades to Story, while Level4
        // fades to LevelDetail and records the ID 4 and the name "Level4" in the static selection
        // fields.
        map.SendMessage("OpenLevel", map.transform.Find("MainPanel/Level1").gameObject);
        Fade();
        Assert.Equal("Story", Application.loadedLevelName);
        Assert.Equal(1, BigMapUI.lastSelectID);

        // The first map was left behind with its scene, so a new one is built for the second open.
        map = BuildMap();
        Host.RunFrames(2);
        map.SendMessage("OpenLevel", map.transform.Find("MainPanel/Level4").gameObject);
        Fade();
        Assert.Equal("LevelDetail", Application.loadedLevelName);
        Assert.Equal(4, BigMapUI.lastSelectID);
        Assert.Equal("Level4", BigMapUI.lastSelectScene);
    }

    LevelDetailUI BuildDetail()
    {
        GameObject root = new GameObject("LevelDetailUI");
        root.SetActive(false);
        LevelDetailUI d = root.AddComponent<LevelDetailUI>();
        d.icon = Add<UISprite>(root, "Icon");
        d.info = Add<UILabel>(root, "Info");
        d.winBossNo = Add<UILabel>(root, "BossNo");
        d.starParent = Go("Stars", root).transform;
        // Nine star tweens start disabled, so an enabled one in a test was switched on by the
        // screen.
        for (int i = 1; i <= 9; i++)
        {
            TweenColor t = Add<TweenColor>(root, "Stars/star" + i);
            t.enabled = false;
        }
        // Every mode button gets the same children: a hidden Select, a Background sprite, a Lock
        // and a hidden New marker.
        foreach (string mode in new string[] { "StoryBt", "StoryBt2", "EAGBt", "BossBt" })
        {
            GameObject bt = Go("Modes/" + mode, root);
            Hidden("Select", bt);
            Add<UISprite>(bt, "Background");
            Go("Lock", bt);
            Hidden("New", bt);
        }
        d.EAGBt = Go("Modes/EAGBt", root);
        d.BossBt = Go("Modes/BossBt", root);
        d.selectArrows = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            d.selectArrows[i] = Hidden("Arrow" + i, root);
        }
        // An empty array, so the screen has no select frames to switch.
        d.selectFrame = new GameObject[0];
        d.fightBt = Go("FightBt", root);
        Add<iTweenEvent>(d.fightBt, "Background");
        d.EAGInfo = Hidden("EAGInfo", root);
        d.BossInfo = Hidden("BossInfo", root);
        // Story text "story1" to "story15" sits at index ID-1, so the selected ID 2 shows
        // "story2".
        d.storyInfo = new string[15];
        for (int i = 0; i < 15; i++)
        {
            d.storyInfo[i] = "story" + (i + 1);
        }
        d.hardModeInfo = "hard";
        d.audioClick = SoundManager.Load("fight");
        d.audioItem = SoundManager.Load("item");
        root.SetActive(true);
        return d;
    }

    [Fact]
    public void Job08_LevelDetail()
    {
        Persistent(Save("CurrentLevel\t3", "Level2\t2\t0\t0\t1"));
        // Set directly in place of a map click; LevelDetailUI reads the level from this static.
        BigMapUI.lastSelectID = 2;
        LevelDetailUI d = BuildDetail();
        Scenes("Level2", "Level2_Boss");
        Host.RunFrames(2);

        Assert.Equal("2", d.icon.spriteName);
        Assert.Equal("story2", d.info.text);
        Assert.Equal("1", d.winBossNo.text);
        Assert.True(d.starParent.Find("star2").GetComponent<TweenColor>().enabled);
        Assert.False(d.starParent.Find("star3").GetComponent<TweenColor>().enabled);
        Assert.Equal("level_shengcun", d.EAGBt.transform.Find("Background").GetComponent<UISprite>().spriteName);
        Assert.False(Shown(d.BossBt, "Lock"));
        Assert.True(Shown(d.EAGBt, "New"));
        Assert.False(Shown(d.BossBt, "New"));
        // Opening the screen writes the shown level into the save's lastLevel.
        Assert.Equal(2, (int)Reload().lastLevel);

        d.SelectMode(d.BossBt);
        Assert.True(d.BossInfo.activeSelf);
        // Picking the second story mode sets the static hard factor to 1.25, adds the hard-mode
        // text after a blank line, and shows arrow 1; the factor carries into the loaded Level2.
        d.SelectMode(d.transform.Find("Modes/StoryBt2").gameObject);
        Assert.Equal(1.25f, LevelDetailUI.LevelHardFactor);
        Assert.Equal("story2\n\nhard", d.info.text);
        Assert.True(d.selectArrows[1].activeSelf);
        d.StartFight();
        Fade();
        Assert.Equal("Level2", Application.loadedLevelName);
        Assert.Equal(1.25f, LevelDetailUI.LevelHardFactor);

        // Back on the screen, a story fight with no mode pressed runs at 1.0 again.
        d = BuildDetail();
        Host.RunFrames(2);
        // A fresh screen whose fight starts with no mode chosen sets the factor back to 1, so a
        // hard run does not leak into the next story fight.
        d.StartFight();
        Assert.Equal(1f, LevelDetailUI.LevelHardFactor);
        Fade();

        d = BuildDetail();
        Host.RunFrames(2);
        // The boss mode fights in the level's "_Boss" scene.
        d.SelectMode(d.BossBt);
        d.StartFight();
        Fade();
        Assert.Equal("Level2_Boss", Application.loadedLevelName);
    }

    [Fact]
    public void Job09_SceneChanges()
    {
        Persistent(Save());
        Scenes("Shop", "Tech", "Map2", "0_ExampleStarter", "Again");

        Receiver receiver = new GameObject("Receiver").AddComponent<Receiver>();
        GameObject bt = new GameObject("ShopButton");
        GoToScene go = bt.AddComponent<GoToScene>();
        go.ToScene = "Shop";
        go.msgObj = receiver.gameObject;
        go.msgSend = "Touched";
        // GoToScene sets timeScale back to 1 when clicked, so a paused game can still leave.
        Time.timeScale = 0f;
        bt.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(FadeAnim.isFading);
        // The second click, made while the fade runs, sends no second message to the receiver.
        bt.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal(1, receiver.got);
        Fade();
        Assert.Equal("Shop", Application.loadedLevelName);

        // The slow fade has not changed scenes after 20 frames but has after 80 frames in all,
        // with fading cleared.
        FadeAnim._instance.FadeAnimSlowToScene("Tech");
        Host.RunFrames(20);
        Assert.Equal("Shop", Application.loadedLevelName);
        Host.RunFrames(60);
        Assert.Equal("Tech", Application.loadedLevelName);
        Assert.False(FadeAnim.isFading);

        // Reloading the current scene builds it again, so "Scene Tech" exists once more.
        FadeAnim._instance.FadeReloadScene();
        Fade();
        Assert.Equal("Tech", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Scene Tech"));

        StageButton stage = new GameObject("Stage").AddComponent<StageButton>();
        stage.levelName = "Map2";
        // StageButton ignores clicks until loadOnClick is set, and then loads its level without
        // waiting for a frame.
        stage.SendMessage("OnClick");
        Assert.Equal("Tech", Application.loadedLevelName);
        stage.loadOnClick = true;
        stage.SendMessage("OnClick");
        Assert.Equal("Map2", Application.loadedLevelName);

        new GameObject("Starter").AddComponent<ExampleStarterManager>().LoadMap("Again");
        Assert.Equal("Again", Application.loadedLevelName);

        new GameObject("Version").AddComponent<VersionLabel>();
        // The back button's rect sits along the top edge; the host records its label as empty,
        // which is why it is pressed by string.Empty.
        BackToMenuScript back = new GameObject("Back").AddComponent<BackToMenuScript>();
        back.btnPosition = new Rect(0.9f, 0f, 0.1f, 0.05f);
        Host.RunFrames(1);
        Assert.Contains("TDTK version2.2 Demo by J.Doe", Host.Drawn);
        // The press loads the starter scene, and the version text is drawn again on the next
        // frame.
        Assert.True(Host.PressButton(string.Empty));
        Assert.Equal("0_ExampleStarter", Application.loadedLevelName);
        Host.RunFrames(1);
        Assert.Contains("TDTK version2.2 Demo by J.Doe", Host.Drawn);
    }

    HeroUI BuildHeroHall()
    {
        GameObject root = new GameObject("HeroUI");
        root.SetActive(false);
        HeroUI h = root.AddComponent<HeroUI>();
        for (int i = 0; i < 5; i++)
        {
            // Five list items with their click senders disabled; SetCurrentHero is driven through
            // Click with the item names instead.
            Add<UIButtonMessage>(root, "Camera/DragPanel/Heros/Item" + i).enabled = false;
        }
        h.heroPanel = new HeroItem[5];
        for (int i = 0; i < 5; i++)
        {
            HeroItem item = new HeroItem();
            item.name = "hero" + i;
            item.skillsspritename = new string[] { "s1", "s2", "s3", "s4", "s5" };
            item.skillschinesename = new string[] { "k1", "k2", "k3", "k4", "k5" };
            // Each hero has 5 skill sprites and names and 20 detail strings "d0" to "d19";
            // SetCurrentHeroSkill on SkillItem1 shows "d4".
            item.skilldetail = new string[20];
            for (int k = 0; k < 20; k++)
            {
                item.skilldetail[k] = "d" + k;
            }
            h.heroPanel[i] = item;
        }
        h.heroskillpoint = Add<UILabel>(root, "Points");
        h.heroname = Add<UILabel>(root, "Name");
        h.heroblood = Add<UILabel>(root, "Blood");
        h.heroattack = Add<UILabel>(root, "Attack");
        h.heroarmor = Add<UILabel>(root, "Armor");
        h.herospeed = Add<UILabel>(root, "Speed");
        h.heroskilldetail = Add<UILabel>(root, "Detail");
        h.heroskilldetail1 = Add<UILabel>(root, "Detail1");
        h.skillcost = Add<UILabel>(root, "Cost");
        h.heroattacksprite = Add<UISprite>(root, "AttackSprite");
        h.heroarmorsprite = Add<UISprite>(root, "ArmorSprite");
        h.heroSprite = Add<UISprite>(root, "HeroSprite");
        h.saveheroselectid = Add<UISprite>(root, "SelectBt");
        h.heroselectskill = Add<UISprite>(root, "SkillSprite");
        h.heroskills = new UISprite[5];
        for (int i = 0; i < 5; i++)
        {
            h.heroskills[i] = Add<UISprite>(root, "Skills/SkillItem" + i);
        }
        h.uigrid = Go("Grid", root).transform;
        // Grid cells are named by skill then level, from "11" to "54"; Job11 reads "2x" cells for
        // skill index 1 after level-ups.
        for (int s = 1; s <= 5; s++)
        {
            for (int l = 1; l <= 4; l++)
            {
                Add<UISprite>(root, "Grid/" + s + l);
            }
        }
        h.skillstudysprite = Go("Study", root);
        h.skillstudysprite.AddComponent<UIButtonMessage>();
        Add<UISprite>(h.skillstudysprite, "Icon");
        h.activeherofocus = Hidden("HeroFocus", root);
        h.activefocus = Go("SkillFocus", root);
        h.heroClick = new AudioClip[5];
        h.heroConfirm = new AudioClip[5];
        root.SetActive(true);
        return h;
    }

    [Fact]
    public void Job10_HeroHallSelectAndBuy()
    {
        // A save with 100 gems and no hero selected; the hall opens on hero0, which is already
        // owned, with the select sprite.
        Persistent(Save("Gems\t100", "SelectedHero\t-1"));
        HeroUI h = BuildHeroHall();
        Scenes("Shop");
        Host.RunFrames(2);
        Assert.Equal("hero0", h.heroname.text);
        Assert.Equal("general_select", h.saveheroselectid.spriteName);

        // SetSelectedHero toggles the owned hero between selected (0) with the focus shown and
        // unselected (-1) with it hidden.
        Click(h, "SetSelectedHero");
        Assert.Equal(0, (int)PlayerData._intance.selectedHero);
        Assert.True(h.activeherofocus.activeSelf);
        Click(h, "SetSelectedHero");
        Assert.Equal(-1, (int)PlayerData._intance.selectedHero);
        Assert.False(h.activeherofocus.activeSelf);

        // An unowned hero shows the buy sprite; selecting it buys it, dropping gems from 100 to 31
        // and marking index 2 unlocked in the file.
        Click(h, "SetCurrentHero", "Item2");
        Assert.Equal("hero2", h.heroname.text);
        Assert.Equal("goumaitubiao", h.saveheroselectid.spriteName);
        Click(h, "SetSelectedHero");
        Assert.Equal(31, (int)PlayerData._intance.gems);
        Assert.Equal("general_select", h.saveheroselectid.spriteName);
        PlayerData saved = Reload();
        Assert.Equal(31, (int)saved.gems);
        Assert.Equal(1, (int)saved.unlockedHero[2]);
        Click(h, "SetSelectedHero");
        Click(h, "SetCurrentHero", "Item0");
        // The focus stays at the selected hero's position, x 15, even after Item0 is viewed.
        Assert.Equal(15f, h.activeherofocus.transform.localPosition.x);    // the glow stays on the chosen hero

        // Selecting Item3 with 31 gems left fades to the Shop instead of buying.
        Click(h, "SetCurrentHero", "Item3");
        Click(h, "SetSelectedHero");
        Fade();
        Assert.Equal("Shop", Application.loadedLevelName);
    }

    [Fact]
    public void Job11_HeroHallSkills()
    {
        Persistent(Save("RemainSkillPoint\t50"));
        HeroUI h = BuildHeroHall();
        Scenes("WorldMap");
        Host.RunFrames(2);
        Assert.Equal("50", h.heroskillpoint.text);

        Click(h, "SetCurrentHeroSkill", "SkillItem1");
        Assert.Equal("d4", h.heroskilldetail.text);
        // Three level-ups on skill index 1 drop the points from 50 to 5, fill cells 21 to 23, and
        // disable the study button, so a fourth costs too much.
        Click(h, "HeroSkillLevelUp");
        Click(h, "HeroSkillLevelUp");
        Click(h, "HeroSkillLevelUp");
        Assert.Equal("5", h.heroskillpoint.text);
        Assert.True(h.uigrid.Find("23").GetComponent<UISprite>().enabled);
        Assert.False(h.uigrid.Find("24").GetComponent<UISprite>().enabled);
        Assert.False(h.skillstudysprite.GetComponent<UIButtonMessage>().enabled);

        // Resetting gives all 50 points back and empties the grid. Two level-ups then save 35
        // points and level 2 for hero0's skill 1, and the save fades to WorldMap.
        Click(h, "ResetSkillPoint");
        Assert.Equal("50", h.heroskillpoint.text);
        Assert.False(h.uigrid.Find("21").GetComponent<UISprite>().enabled);
        Click(h, "HeroSkillLevelUp");
        Click(h, "HeroSkillLevelUp");
        Click(h, "SaveHeroSkillLevel");
        Host.RunFrames(70);
        Assert.Equal("WorldMap", Application.loadedLevelName);
        PlayerData saved = Reload();
        Assert.Equal(35, (int)saved.remainSkillPoint);
        Assert.Equal(2, (int)saved.hero["hero0"][1]);
    }

    GameObject[] Many(string name, int n, GameObject root)
    {
        GameObject[] a = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            // Children are named by index, such as Arrow0 or Hint4, and all start hidden.
            a[i] = Hidden(name + i, root);
        }
        return a;
    }

    UIButton[] Buttons(string name, int n, GameObject root)
    {
        UIButton[] a = new UIButton[n];
        for (int i = 0; i < n; i++)
        {
            a[i] = Hidden(name + i, root).AddComponent<UIButton>();
        }
        return a;
    }

    [Fact]
    public void Job15_HeroGuideSteps()
    {
        // With this Guide record the hero guide starts at arrow 0 and click 0 and stores 1 in
        // Guide[2] on its first frames.
        Persistent(Save("CurrentLevel\t3", "Guide\t0\t0\t0\t1"));
        GameObject root = new GameObject("HeroGuide");
        root.SetActive(false);
        HeroGuide g = root.AddComponent<HeroGuide>();
        g.guide = Hidden("Guide", root);
        g.arrow = Many("Arrow", 10, root);
        g.hint = Many("Hint", 5, root);
        g.click = Buttons("Click", 10, root);
        root.SetActive(true);
        Host.RunFrames(3);

        Assert.True(g.guide.activeSelf);
        Assert.True(g.arrow[0].activeSelf && g.click[0].gameObject.activeSelf);
        Assert.Equal(1, Reload().Guide[2]);
        // Expected arrow index after each PlayNextGuide; each step must show both the arrow and
        // the click target with that index.
        int[] shown = { 4, 1, 2, 6, 2, 7, 2, 8, 2, 9, 2, 3, 5 };
        foreach (int a in shown)
        {
            Click(g, "PlayNextGuide");
            Assert.True(g.arrow[a].activeSelf && g.click[a].gameObject.activeSelf);
        }
        // Once the steps are done, arrow 5 is the only arrow still shown.
        for (int a = 0; a < 10; a++)
        {
            Assert.Equal(a == 5, g.arrow[a].activeSelf);
        }
    }

    [Fact]
    public void Job15_ShopGuideSteps()
    {
        // The shop guide starts on arrow 0 and stores 1 in Guide[3]; Guide6 and Guide7 move it on,
        // and close hides the whole guide within 30 frames.
        Persistent(Save("CurrentLevel\t3"));
        GameObject root = new GameObject("ShopGuide");
        root.SetActive(false);
        ShopGuide g = root.AddComponent<ShopGuide>();
        g.guide = Go("Guide", root);
        g.arrow = Many("Arrow", 3, root);
        g.hint = Many("Hint", 5, root);
        g.click = Buttons("Click", 3, root);
        root.SetActive(true);
        Host.RunFrames(2);

        Assert.True(g.arrow[0].activeSelf);
        Assert.Equal(1, Reload().Guide[3]);
        Click(g, "Guide6");
        Assert.True(g.arrow[1].activeSelf && !g.arrow[0].activeSelf);
        Click(g, "Guide7");
        Assert.True(g.click[2].gameObject.activeSelf && !g.click[1].gameObject.activeSelf);
        Click(g, "close");
        Host.RunFrames(30);
        Assert.False(root.activeSelf);
    }

    [Fact]
    public void Job16_AdsWaitForTitleAndPayBonus()
    {
        StartTitle(Save("Gems\t4"));
        GameObject n = new GameObject("Notify");
        // Built inactive so NGUINotify starts with its grid and single label already assigned.
        n.SetActive(false);
        NGUINotify notify = n.AddComponent<NGUINotify>();
        notify.grid = n.AddComponent<UIGrid>();
        UILabel label = Add<UILabel>(n, "Label");
        label.gameObject.AddComponent<TweenColor>();
        label.gameObject.SetActive(false);
        notify.labels = new UILabel[] { label };
        n.SetActive(true);

        // The title's start has already cleared WaitCheck, and the cloned switch supplies the ad
        // instance.
        Assert.False(DA_AdMob.WaitCheck);
        Assert.NotNull(DA_AdMob._instance);
        // The ad bonus adds 2 gems, taking 4 to 6, and shows a notice in the notify label.
        DA_AdMob.AdBonus();
        Assert.Equal(6, (int)PlayerData._intance.gems);
        Assert.True(label.gameObject.activeSelf);
        Assert.Equal("Get 2 gems for Ad. bonus!", label.text);
    }

    /// <summary>
    /// Target for GoToScene's msgObj; got counts how many "Touched" messages arrived.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public int got;

        void Touched()
        {
            got++;
        }
    }
}
