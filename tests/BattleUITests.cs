using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Battle jobs 17 (story dialog, new-enemy cards, notices, tower pop-up) and 15 (first-battle tutorial,
/// boss guide) on a level scene joined as the game does (the toolkit's real GameControl and
/// SpawnManager), NGUI clicks sent by handler name. Each test checks that nothing threw in a frame.
/// </summary>
public class BattleUITests : WorldTest
{

    public BattleUITests()
    {
        FadeAnim.isFading = false;
        UnitHeroTower.SettingRallyPoint = false;
        UICamera.hoveredObject = null;
        SoundManager.sfxMuted = false;
        SoundManager.playedSFX.Clear();
    }

    public override void Dispose()
    {
        // Leave the level as the game does (a scene load disables its objects): static events drop its handlers.
        Host.RegisterScene("WorldMap", delegate { });
        Application.LoadLevel("WorldMap");
        base.Dispose();
    }

    // ---- the level scene ----

    class Level
    {
        public GameObject root, center, panel, skillBar, magic, topBar, topRight, speedBt, pauseBt, spawnBt;
        public GameObject info, towerPanel, newTower, road, firstPad, secondPad;
        public GameObject[] slots, showBonus;
        public TouchCamera tc;
        public UISprite head, bigAvt;
        public UILabel speaker, content, detail, info1, money;
        public Transform left, right;
        public DialogUIManager dialog;
        public DiscoveryUI discovery;
        public UIButton[] cards;
        public UILabel[] notices;
        public GameMainUI2 hud;
        public GameCircleMenu circle;
        public DynamicGuide guide;
    }

    static GameObject Child(GameObject go, string path)
    {
        return go.transform.Find(path).gameObject;
    }

    /// <summary>
    /// Level {level} entered from the map: camera rig, toolkit singletons, two platforms (barracks and
    /// arrow tower buildable), a road, three called waves, and the NGUI root, which wakes last as one tree.
    /// </summary>
    static Level BuildLevel(_GameMode mode, int level, bool story)
    {
        Level L = new Level();
        BigMapUI.lastSelectID = level;
        LoadSave();

        L.center = Obj("CamCenter");
        L.center.tag = "CamCenter";
        GameObject cam = Obj("Main Camera", null, false);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        MouseOrbit orb = cam.AddComponent<MouseOrbit>();
        orb.target = L.center.transform;
        L.tc = cam.AddComponent<TouchCamera>();
        L.tc.center = L.center.transform;
        L.tc.orb = orb;
        L.tc.boundXLeft = L.tc.boundZBottom = -30;
        L.tc.boundXRight = L.tc.boundZTop = 30;
        cam.AddComponent<ShakeCamera>();
        cam.SetActive(true);

        Wake<GameControl>("GameControl", g => { g.mode = mode; g.startingResource = 300; });
        Wake<UI>("UI", u => { });
        Wake<LevelConfiger>("LevelConfiger", c => c.ArrowLock = c.PaoLock = c.MagicLock = c.BarrackLock = new int[4]);
        Wake<TechnicManager>("Technic", t => { });
        Wake<DynamicMovieCameraManager>("MovieCameras", m => { });
        Wake<BaikeLockManager>("BaikeLock", b => b.tAsset = TestSupport.ResourceText("BaikeTable"));

        // Towers: a barracks whose soldier is an ally, and an arrow tower.
        GameObject soldier = Obj("Soldier", null, false);
        soldier.tag = "Ally";
        soldier.AddComponent<UnitHero>().HPAttribute.fullHP = 60;
        GameObject marker = Obj("MoveTarget", null, false);
        marker.AddComponent<SphereCollider>();
        marker.AddComponent<Unit>();
        soldier.AddComponent<UnitHeroAttack>().moveTargetPrefab = marker;
        Obj("Select", soldier);
        GameObject bk = Obj("Barracks", null, false);
        bk.AddComponent<BoxCollider>();
        UnitHeroTower barracks = bk.AddComponent<UnitHeroTower>();
        barracks.towerClass = _TowerClass.Barrack;
        barracks.baseStat.cost = 70;
        barracks.icon = new Texture2D(1, 1) { name = "Barracks" };
        barracks.spawnTotalNumber = 1;
        UnitSpawnWave squad = new UnitSpawnWave();
        squad.unitLevelPrefab = new GameObject[] { soldier };
        squad.spawnNumber = 1;
        squad.spawnPos = Obj("Door", bk).transform;
        squad.rallyPos = Obj("Rally", bk).transform;
        squad.rallyPos.localPosition = new Vector3(0, 0, 2);
        barracks.waves = new UnitSpawnWave[] { squad };
        GameObject at = Obj("ArrowTower", null, false);
        at.AddComponent<BoxCollider>();
        UnitTower arrow = at.AddComponent<UnitTower>();
        arrow.towerClass = _TowerClass.Arrow;
        arrow.baseStat.cost = 50;
        Wake<BuildManager>("BuildManager", b => b.towers = new UnitTower[] { barracks, arrow });

        GameObject pads = Obj("Platforms");
        L.firstPad = Obj("Pad1", pads);
        L.secondPad = Obj("Pad2", pads);
        L.firstPad.transform.position = new Vector3(-6, 0, -4);
        L.secondPad.transform.position = new Vector3(6, 0, -8);
        foreach (GameObject p in new GameObject[] { L.firstPad, L.secondPad })
        {
            p.AddComponent<BoxCollider>().size = new Vector3(2, 0.5f, 2);
            p.AddComponent<PlatformTD>();
        }
        L.road = Obj("Road");
        L.road.transform.position = new Vector3(0, 0, 3);
        L.road.AddComponent<BoxCollider>().size = new Vector3(12, 0.2f, 3);
        L.road.AddComponent<Renderer>();
        L.road.AddComponent<iTweenEvent>();

        // The creeps' path, far from the road and platforms.
        PathTD path = Obj("Path").AddComponent<PathTD>();
        path.waypoints = new Transform[] { Obj("W0", path.gameObject).transform, Obj("W1", path.gameObject).transform };
        path.waypoints[0].position = new Vector3(-14, 0, 14);
        path.waypoints[1].position = new Vector3(14, 0, 14);
        GameObject creep = Obj("Creep", null, false);
        creep.tag = "Enemy";
        creep.AddComponent<BoxCollider>();
        UnitCreep uc = creep.AddComponent<UnitCreep>();
        uc.HPAttribute.fullHP = 500;
        uc.moveSpeed = 0.2f;

        // ---- the NGUI root, asleep while it is built ----
        L.root = Obj("UI Root", null, false);
        L.topBar = Obj("TopBar", L.root);
        UILabel heart = Add<UILabel>("Heart", L.topBar);
        L.money = Add<UILabel>("Money", L.topBar);
        UILabel wave = Add<UILabel>("Wave", L.topBar);
        UISlider slider = Add<UISlider>("WaveSlider", L.topBar);
        L.topRight = Obj("TopRightBar", L.root);
        L.speedBt = Obj("SpeedBt", L.topRight);
        Add<UISprite>("Background", L.speedBt);
        Add<UISprite>("Cir", L.speedBt, false);
        foreach (string c in new string[] { "Hint", "Hint2" })
            Obj(c, L.speedBt, false);
        UILabel speed = Add<UILabel>("Speed", L.speedBt);
        L.pauseBt = Obj("PauseBt", L.topRight);
        Obj("Cir", L.pauseBt, false);
        Obj("Hint", L.pauseBt, false);
        GameObject pauseMenu = Obj("PauseMenu", L.root, false);
        Add<iTweenEvent>("Parent", pauseMenu);
        GameObject pauseClose = Obj("CloseBt", pauseMenu);
        Obj("Cir", pauseClose, false);

        // Skill bar: fire dragon and frost, then the three counted items; slots wake hidden.
        L.skillBar = Obj("SkillBar", L.root);
        L.magic = Obj("MagicPanel", L.skillBar);
        string[] slotNames = { "BMagic1", "BMagic2", "SMagic1", "SMagic2", "SMagic3" };
        int[] itemOf = { 0, 4, 2, 3, 1 };
        int[] circleOf = { 0, 4, 1, 2, 3 };
        L.slots = new GameObject[5];
        UISprite[] circles = new UISprite[5];
        GameObject[] icons = new GameObject[5];
        UILabel[] counts = new UILabel[5];
        ScreenSkillItem[] items = new ScreenSkillItem[5];
        for (int k = 0; k < 5; k++)
        {
            GameObject s = Obj(slotNames[k], L.magic, false);
            s.AddComponent<ScreenSkillSlot>().skillID = itemOf[k];
            foreach (string c in new string[] { "cross", "Hint", "Arrow", "glow" })
                Obj(c, s, false);
            circles[circleOf[k]] = Add<UISprite>("CDCircle", s);
            icons[itemOf[k]] = Obj("Icon", s);
            counts[k] = Add<UILabel>("Count", s);
            L.slots[k] = s;

            GameObject fx = Obj("SkillFx" + k, null, false);
            fx.tag = "SkillFx";
            fx.AddComponent<SelfDeactivator>().duration = 2;
            ScreenSkillItem item = new ScreenSkillItem();
            item.id = k;
            item.cooldown = 10;
            item.effectPrefab = fx;
            item.buffPrefabs = new GameObject[0];
            item.costRes = new int[0];
            items[k] = item;
        }
        string[] messages = new string[38];
        Array.Fill(messages, "");
        messages[35] = "Early call bonus";
        Wake<ScreenSkillManager>("ScreenSkills", m => { m.items = items; m.cdCircles = circles; m.icons = icons; m.messageItems = messages; });

        L.circle = CircleMenu();

        L.spawnBt = Obj("SpawnButton", L.root);
        foreach (string c in new string[] { "bg", "Label", "Circle" })
            Obj(c, L.spawnBt, false);
        L.spawnBt.AddComponent<SpawnButton>();
        Wake<SpawnManager>("SpawnManager", s =>
        {
            s.AllSpawnButton = new GameObject[] { L.spawnBt };
            s.waves = new Wave[3];
            for (int i = 0; i < 3; i++)
            {
                s.waves[i] = new Wave();
                s.waves[i].creeps = new GameObject[] { creep };
                s.waves[i].path = path;
                s.waves[i].timeToNextWave = 0;
            }
        });

        // Story dialog: the manager sits beside its panel, so hiding the panel leaves it running.
        GameObject storyUI = Obj("StoryUI", L.root);
        L.panel = Obj("Panel", storyUI);
        L.head = Add<UISprite>("headtitle", L.panel);
        L.speaker = Add<UILabel>("name", L.panel);
        L.content = Add<UILabel>("content", L.panel);
        L.left = Obj("LeftSide", storyUI).transform;
        L.left.localPosition = new Vector3(-300, -100, 0);
        L.right = Obj("RightSide", storyUI).transform;
        L.right.localPosition = new Vector3(300, -100, 0);
        L.dialog = storyUI.AddComponent<DialogUIManager>();
        L.dialog.uiPanel = L.panel.AddComponent<UIPanel>();
        L.dialog.tAsset = story ? TestSupport.ResourceText("DialogLevel1") : null;
        L.dialog.updateInterval = 0.1f;
        L.dialog.leftSide = L.left;
        L.dialog.rightSide = L.right;
        L.dialog.switchObjWithStory = new GameObject[] { L.skillBar, L.topBar, L.topRight };

        // New-enemy cards and their detail panel.
        GameObject disc = Obj("Discovery", L.root);
        L.info = Obj("Info", disc, false);
        Add<iTweenEvent>("Panel", L.info);
        L.bigAvt = Add<UISprite>("Big", L.info);
        L.detail = Add<UILabel>("Detail", L.info);
        L.info1 = Add<UILabel>("Info1", L.info);
        UILabel info2 = Add<UILabel>("Info2", L.info);
        UIGrid grid = Add<UIGrid>("Cards", disc);
        L.cards = new UIButton[3];
        for (int k = 0; k < 3; k++)
        {
            L.cards[k] = Add<UIButton>("Card" + k, grid.gameObject, false);
            Add<UISprite>("avt", L.cards[k].gameObject);
        }
        DiscoveryUI d = L.discovery = disc.AddComponent<DiscoveryUI>();
        d.infoPanel = L.info;
        d.bigAvt = L.bigAvt;
        d.detailLabel = L.detail;
        d.info1 = L.info1;
        d.info2 = info2;
        d.grid = grid;
        d.buttons = L.cards;
        d.levelNewUnits = new string[15];
        d.levelNewUnits[0] = "0-enemy3";
        d.levelNewUnits[1] = "0-enemy3+enemy4,1-enemy5";
        d.levelNewUnits[2] = "2-enemy6";

        // Notices: labels that fade out, then report to the notifier.
        GameObject notes = Obj("Notices", L.root);
        NGUINotify notify = notes.AddComponent<NGUINotify>();
        notify.grid = notes.AddComponent<UIGrid>();
        L.notices = new UILabel[3];
        for (int k = 0; k < 3; k++)
        {
            L.notices[k] = Add<UILabel>("Notice" + k, notes, false);
            TweenColor tw = L.notices[k].gameObject.AddComponent<TweenColor>();
            tw.to = new Color(1, 1, 1, 0);
            tw.duration = 2;
            tw.eventReceiver = notes;
            tw.callWhenFinished = "CloseMe";
            tw.enabled = false;
        }
        notify.labels = L.notices;

        L.towerPanel = Obj("EnableTower", L.root, false);
        L.newTower = Obj("NewTower", L.towerPanel, false);
        L.towerPanel.AddComponent<EnableTowerUI>().levelToActive = L.newTower;

        // The first-battle tutorial, shown when the dialog closes.
        DynamicGuide g = L.guide = Obj("DynamicGuide", L.root, false).AddComponent<DynamicGuide>();
        g.SkillBar = L.magic;
        g.TopRightBar = L.topRight;
        g.arrowPoint = Obj("ArrowPoint", g.gameObject, false);
        g.arrowRoad = Obj("ArrowRoad", g.gameObject, false);
        g.infos = new GameObject[] { Obj("Info0", g.gameObject, false), Obj("Info1", g.gameObject, false) };
        g.TC = L.tc;
        g.cameraCenter = L.center.transform;
        g.platformParent = pads;
        g.firstPlatform = L.firstPad;
        g.Skills = L.slots;
        g.road = L.road;
        g.pauseBt = L.pauseBt;
        g.fastBt = L.speedBt;
        g.pauseCloseBt = pauseClose;

        GameMainUI2 h = L.hud = Obj("HUD", L.root).AddComponent<GameMainUI2>();
        h.heartLabel = heart;
        h.moneyLabel = L.money;
        h.waveLabel = wave;
        h.waveSlider = slider;
        h.speedLabel = speed;
        h.speedBt = L.speedBt;
        h.pauseMenu = pauseMenu;
        h.topBar = L.topBar;
        h.skillPanel = L.skillBar;
        h.trapLabel = counts[2];
        h.eleckLabel = counts[3];
        h.stormLabel = counts[4];
        h.sfxCheck = Add<UICheckbox>("SFX", pauseMenu);
        h.bgmCheck = Add<UICheckbox>("BGM", pauseMenu);
        h.EnableTowerPanel = L.towerPanel;
        h.DynamicGuide = L.guide.gameObject;
        L.showBonus = new GameObject[] { Obj("Bonus1", L.topBar, false), Obj("Bonus2", L.topBar, false), Obj("Bonus3", L.topBar, false) };
        h.showBonus = L.showBonus;

        L.root.SetActive(true);
        return L;
    }

    /// <summary>The door button: the first tap selects it, the second calls the next wave.</summary>
    static void CallWave(Level L)
    {
        Click(L.spawnBt, "OnButtonClick");
        Assert.True(Child(L.spawnBt, "Label").activeSelf);
        Click(L.spawnBt, "OnButtonClick");
    }

    static void Swipe()
    {
        for (int i = 0; i < 6; i++)
        {
            Host.SetTouches(new Vector2(640, 300 + 20 * i));
            Host.RunFrames(1);
        }
        Host.SetTouches();
        Host.RunFrames(1);
    }

    bool Locked(int baikeId)
    {
        OOFormArray form = OOFormArray.ReadFromFile(Path.Combine(dataDir, "Baike.txt"));
        form.SetCurrentRow(baikeId);
        return form.GetBool("locked");
    }

    static string Avt(UIButton card)
    {
        return card.transform.Find("avt").GetComponent<UISprite>().spriteName;
    }

    // ---- jobs ----

    [Fact]
    public void Job17_LevelStart_DialogCardsNoticeAndTowerPopUp()
    {
        Level L = BuildLevel(_GameMode.Standard, 2, true);
        Host.RunFrames(2);
        Assert.True(L.panel.activeSelf);
        Assert.False(L.skillBar.activeSelf || L.topBar.activeSelf || L.topRight.activeSelf || L.spawnBt.activeSelf);
        Assert.Equal("portrait0", L.head.spriteName);
        Assert.Equal("Speaker A", L.speaker.text);
        Assert.Equal(L.left.localPosition, L.head.transform.localPosition);

        // Typed a character at a time; a click shows the whole line (marks red), the next goes on.
        string line1 = "First placeholder line with a [ff0000]marked[330000] word.";
        Host.RunFrames(20);
        Assert.InRange(L.content.text.Length, 3, 8);
        Assert.StartsWith(L.content.text, line1);
        Click(L.dialog, "PlayNextDialogBT");
        Assert.Equal(line1, L.content.text);
        Click(L.dialog, "PlayNextDialogBT");
        Assert.Equal("", L.content.text);
        Assert.Equal("Speaker B", L.speaker.text);
        Assert.Equal(L.right.localPosition, L.head.transform.localPosition);
        Seconds(3.5f);
        Assert.Equal("Second placeholder line.", L.content.text);
        Click(L.dialog, "PlayNextDialogBT");
        Assert.Equal("Speaker A", L.speaker.text);

        // Closing brings back the battle UI, the door button and (a frame later) the whole skill bar.
        Click(L.dialog, "CloseDialogBT");
        Assert.False(L.panel.activeSelf);
        Assert.True(L.skillBar.activeSelf && L.topBar.activeSelf && L.topRight.activeSelf && L.spawnBt.activeSelf);
        Host.RunFrames(1);
        Assert.All(L.slots, s => Assert.True(s.activeSelf));
        Assert.False(L.guide.arrowPoint.activeSelf);    // no tutorial past level 1

        // The new-tower pop-up 1.5 s later; it closes on its button.
        Seconds(1.6f);
        Assert.True(L.towerPanel.activeSelf && L.newTower.activeSelf);
        Assert.False(L.circle.menu.menuIsActive);
        Assert.Contains("winShow", SoundManager.playedSFX);
        Assert.Equal(1f, Time.timeScale);
        Click(L.towerPanel, "Close");
        Assert.False(L.towerPanel.activeSelf);

        // Wave 1 brings two new enemies: their cards show and their encyclopedia entries unlock.
        Assert.True(Locked(3) && Locked(4));
        CallWave(L);
        Assert.Equal(1, SpawnManager.spawnManager.currentWave);
        Assert.True(L.cards[0].gameObject.activeSelf && L.cards[1].gameObject.activeSelf);
        Assert.False(L.cards[2].gameObject.activeSelf);
        Assert.Equal("enemy3_s", Avt(L.cards[0]));
        Assert.Equal("enemy4_s", Avt(L.cards[1]));
        Assert.False(Locked(3) || Locked(4));
        Assert.True(Locked(5));
        Assert.Equal(300, GameControl.GetResourceVal(0));   // no early-call bonus on wave 1

        // A card opens the enemy's details and pauses; closing resumes.
        Click(L.discovery, "ShowInfo", L.cards[0].gameObject);
        Assert.True(L.info.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("enemy3_b", L.bigAvt.spriteName);
        Assert.Equal("Placeholder text for enemy3.", L.detail.text);
        Assert.Equal("Placeholder hint for enemy3.", L.info1.text);
        Assert.False(L.cards[0].gameObject.activeSelf);
        Assert.Equal(0f, L.cards[1].transform.localPosition.x);    // the grid closed the gap
        Assert.NotNull(Child(L.info, "Panel").GetComponent<iTween>());
        Host.RunFrames(10);
        Click(L.discovery, "CloseInfo");
        Assert.False(L.info.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Forced shut, the detail panel gives back the speed that was set (2x here).
        Click(L.hud, "OnSpeedClick");
        Click(L.discovery, "ShowInfo", L.cards[1].gameObject);
        Assert.Equal(0f, Time.timeScale);
        L.discovery.ForceHideInfo();
        Assert.False(L.info.activeSelf);
        Assert.Equal(2f, Time.timeScale);
        Click(L.hud, "OnSpeedClick");
        Assert.Equal(1f, Time.timeScale);

        // Calling wave 2 early pays a bonus, shown as a notice that fades and hides itself.
        CallWave(L);
        Assert.Equal(2, SpawnManager.spawnManager.currentWave);
        Assert.True(L.cards[2].gameObject.activeSelf);
        Assert.Equal("enemy5_s", Avt(L.cards[2]));
        Assert.False(Locked(5));
        int bonus = GameControl.GetResourceVal(0) - 300;
        Assert.InRange(bonus, 5, 10);
        Assert.True(L.notices[0].gameObject.activeSelf);
        Assert.Equal("Early call bonus+" + bonus, L.notices[0].text);
        Seconds(1);
        Assert.True(L.notices[0].gameObject.activeSelf);
        Assert.InRange(L.notices[0].color.a, 0.2f, 0.8f);
        Assert.Equal((300 + bonus).ToString(), L.money.text);
        Seconds(1.2f);
        Assert.False(L.notices[0].gameObject.activeSelf);
        Assert.Equal(Color.white, L.notices[0].color);
        NoErrors();
    }

    [Fact]
    public void Job20_BossMusicStartsWithTheLastWave()
    {
        // Level 3's boss music comes with its last wave (the third), not before.
        SoundManager.currentConnection = null;
        Level L = BuildLevel(_GameMode.Standard, 3, true);
        Host.RunFrames(2);
        Click(L.dialog, "CloseDialogBT");
        Seconds(1.6f);
        Click(L.towerPanel, "Close");
        CallWave(L);
        CallWave(L);
        Assert.Equal(2, SpawnManager.spawnManager.currentWave);
        Assert.Null(SoundManager.currentConnection);
        CallWave(L);
        Assert.Equal(3, SpawnManager.spawnManager.currentWave);
        Assert.Equal("BigBoss", SoundManager.currentConnection);
        NoErrors();
    }

    [Fact]
    public void Job17_SurvivalLevel_DialogEndsOnLastLine_ItemSkillBar()
    {
        Level L = BuildLevel(_GameMode.EAG, 2, true);
        Host.RunFrames(2);
        // Show all, next, show all, next, show all: the last line is on screen.
        for (int k = 0; k < 5; k++)
            Click(L.dialog, "PlayNextDialogBT");
        Assert.True(L.panel.activeSelf);
        Assert.Equal("Third placeholder line.", L.content.text);
        Click(L.dialog, "PlayNextDialogBT");
        Assert.False(L.panel.activeSelf);
        Assert.True(L.spawnBt.activeSelf && L.topBar.activeSelf);
        Host.RunFrames(1);

        // Survival: no hero skills, the three item skills moved to the left.
        Assert.False(L.slots[0].activeSelf || L.slots[1].activeSelf);
        Assert.Equal(new Vector3(-430, 45, 0), L.slots[2].transform.localPosition);
        Assert.Equal(new Vector3(-330, 45, 0), L.slots[3].transform.localPosition);
        Assert.Equal(new Vector3(-230, 45, 0), L.slots[4].transform.localPosition);
        Assert.True(L.slots[2].activeSelf && L.slots[3].activeSelf && L.slots[4].activeSelf);

        // New-enemy cards are a story-mode feature.
        CallWave(L);
        Assert.Equal(1, SpawnManager.spawnManager.currentWave);
        Assert.All(L.cards, c => Assert.False(c.gameObject.activeSelf));
        Assert.True(Locked(3));

        // A dialog id past the table types nothing and closes.
        Seconds(1);
        L.dialog.PlayDialogByID(9);
        Host.RunFrames(2);
        Assert.False(L.panel.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Job15_DynamicGuide_FirstBattleTutorialSavesItsFlag()
    {
        Level L = BuildLevel(_GameMode.Standard, 1, true);
        DynamicGuide g = L.guide;
        Host.RunFrames(2);
        Click(L.dialog, "CloseDialogBT");
        Host.RunFrames(3);

        // Only the first platform can be tapped; skills, speed/pause bar, door and camera are off.
        Assert.True(g.gameObject.activeSelf);
        Assert.False(L.magic.activeSelf || L.topRight.activeSelf || L.spawnBt.activeSelf || L.tc.enabled);
        Assert.True(L.firstPad.GetComponent<BoxCollider>().enabled);
        Assert.False(L.secondPad.GetComponent<BoxCollider>().enabled);

        // Level 1's tower pop-up slows the game down until it is closed.
        Seconds(1.6f);
        Assert.True(L.towerPanel.activeSelf);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(g.arrowPoint.activeSelf);
        Click(L.towerPanel, "Close");
        Assert.Equal(1f, Time.timeScale);

        // Step 1: tap the platform; the build menu highlights the barracks; building it brings an ally.
        Tap(L.firstPad.transform.position);
        Assert.True(L.circle.menu.menuIsActive);
        Host.RunFrames(1);
        Assert.Equal(Color.yellow, L.circle.cat.buttonList[1].hilight);
        Assert.Equal("Barracks", L.circle.cat.buttonList[1].lastTexture.name);
        // A button that needs confirming: the first press selects it, the second builds.
        Assert.True(Host.PressButton("Barracks"));
        Assert.True(L.circle.cat.buttonList[1].isSelected);
        Assert.True(Host.PressButton("Barracks"));
        Assert.False(L.circle.menu.menuIsActive);
        Assert.Equal(230, GameControl.GetResourceVal(0));
        Seconds(1);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Ally"));

        // Step 2: the door button appears, circled, with the camera framing it.
        Seconds(2);
        Assert.False(g.arrowPoint.activeSelf);
        Assert.True(L.spawnBt.activeSelf && Child(L.spawnBt, "Circle").activeSelf);
        Assert.Equal(new Vector3(10, 0, -5), L.center.transform.position);
        Assert.Equal(50f, Camera.main.GetComponent<MouseOrbit>().distance);
        CallWave(L);
        Assert.Equal(1, SpawnManager.spawnManager.currentWave);

        // Step 3: after the first wave every platform and the camera work; two hints follow.
        Seconds(3.2f);
        Assert.True(g.infos[0].activeSelf && L.tc.enabled && L.secondPad.GetComponent<BoxCollider>().enabled);
        Seconds(7.2f);
        Assert.False(g.infos[0].activeSelf);
        Assert.True(g.infos[1].activeSelf);
        g.infos[1].SetActive(false);    // the player closes the second hint

        // Step 4: wave 2 brings the skill bar with the fire dragon pointed at.
        CallWave(L);
        Seconds(2.2f);
        Assert.True(L.magic.activeSelf && L.slots[0].activeSelf);
        Assert.True(Child(L.slots[0], "Arrow").activeSelf && Child(L.slots[0], "glow").activeSelf);
        Assert.False(L.slots[1].activeSelf);
        Click(L.slots[0], "OnSlotClick", L.slots[0]);
        Host.RunFrames(2);
        Assert.False(Child(L.slots[0], "Arrow").activeSelf);
        Assert.True(g.arrowRoad.activeSelf && L.road.GetComponent<iTweenEvent>().playing);
        Tap(L.road.transform.position);     // cast on the road
        Seconds(0.5f);
        Assert.False(g.arrowRoad.activeSelf || L.road.GetComponent<iTweenEvent>().playing);
        Assert.False(ScreenSkillManager._instance.usingSkill);

        // Step 5: the frost skill, then the three item skills.
        Seconds(8.2f);
        Assert.True(L.slots[1].activeSelf && Child(L.slots[1], "Arrow").activeSelf);
        Click(L.slots[1], "OnSlotClick", L.slots[1]);
        Host.RunFrames(2);
        Assert.True(g.arrowRoad.activeSelf);
        Tap(L.road.transform.position);
        Seconds(0.5f);
        Assert.False(g.arrowRoad.activeSelf);
        Assert.All(L.slots, s => Assert.True(s.activeSelf));

        // Step 6: fast forward and back, then pause; the tutorial is then marked done and saved.
        Seconds(5.2f);
        Assert.True(L.topRight.activeSelf && Child(L.speedBt, "Cir").activeSelf && Child(L.speedBt, "Hint").activeSelf);
        Assert.False(L.pauseBt.activeSelf);
        Click(L.hud, "OnSpeedClick");
        Host.RunFrames(1);
        Assert.False(Child(L.speedBt, "Hint").activeSelf);
        Assert.True(Child(L.speedBt, "Hint2").activeSelf);
        Click(L.hud, "OnSpeedClick");
        Host.RunFrames(1);
        Assert.True(L.pauseBt.activeSelf && Child(L.pauseBt, "Hint").activeSelf && Child(L.pauseBt, "Cir").activeSelf);
        Assert.False(Child(L.speedBt, "Hint2").activeSelf);
        Assert.Equal(0, PlayerData._intance.Guide[0]);
        Click(L.hud, "OnPauseClick");
        Host.RunFrames(1);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Child(L.pauseBt, "Hint").activeSelf || Child(L.pauseBt, "Cir").activeSelf);
        Assert.Equal(1, PlayerData._intance.Guide[0]);
        Assert.Equal(1, LoadSave().Guide[0]);   // read back from the save file
        NoErrors();
    }

    [Fact]
    public void Job15_BossGuideUI_CameraOffUntilClose()
    {
        Level L = BuildLevel(_GameMode.Boss, 3, false);
        GameObject bossGuide = Obj("BossGuide", L.root, false);
        bossGuide.transform.localScale = Vector3.zero;
        bossGuide.AddComponent<BossGuideUI>();
        bossGuide.SetActive(true);
        Host.RunFrames(2);

        // No story: the battle UI is up at once, with the boss bonus and no speed button.
        Assert.False(L.panel.activeSelf);
        Assert.True(L.spawnBt.activeSelf && L.topBar.activeSelf);
        Assert.False(L.speedBt.activeSelf);
        Assert.True(L.showBonus[0].activeSelf);

        Assert.Equal(Vector3.one, bossGuide.transform.localScale);
        Assert.False(L.tc.enabled);
        Vector3 before = L.center.transform.position;
        Swipe();
        Assert.Equal(before, L.center.transform.position);

        Click(bossGuide, "Close");
        Assert.False(bossGuide.activeSelf);
        Assert.True(L.tc.enabled);
        Swipe();
        Assert.True(Vector3.Distance(before, L.center.transform.position) > 1f);

        // Shown again, it turns the camera off again until it is closed.
        bossGuide.SetActive(true);
        Host.RunFrames(1);
        Assert.False(L.tc.enabled);
        NoErrors();
    }
}
