/*
 * Builds a whole level scene in code and plays it frame by frame through Host, asserting what the
 * HUD, managers and save show. Start registers a builder for the scene name "Level2", so the first
 * load and every later reload (a restart button included) run Scene again and put a new Level into
 * the shared level field. Tests read the returned Level, but after a reload they must read level,
 * because the old Level's objects belong to the scene that was left. The constructor and Fresh
 * reset static flags before a level is entered, and Dispose leaves for WorldMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Battle jobs 18-22, 30 and 32 on a level scene joined as the game joins it: the toolkit's
/// GameControl, SpawnManager, BuildManager and UI with the game's HUD (GameMainUI2), spawn button,
/// circle menu, screen skills and save. NGUI clicks are sent as messages, IMGUI menu buttons pressed,
/// world taps made with the mouse. Every test also checks that nothing threw inside a frame.
/// </summary>
public class LevelTests : WorldTest
{
    /// <summary>
    /// Reassigned by the "Level2" scene builder on every load of that scene, so after a restart it
    /// no longer refers to the Level a test got from Start.
    /// </summary>
    Level level;

    public LevelTests()
    {
        // Statics keep their values between tests in one process, so they are reset before a level
        // is entered.
        Statics();
    }

    public override void Dispose()
    {
        // Leave the level as the game does, so static events drop its handlers.
        Application.LoadLevel("WorldMap");
        base.Dispose();
    }

    /// <summary>A new world (the level left first).</summary>
    void Fresh()
    {
        // The level is left before the new world is made, so its objects and handlers go away
        // while the old save directory is still the current one.
        Application.LoadLevel("WorldMap");
        // dataDir takes the new world's directory; Statics then clears the flags and registers the
        // leave scenes again.
        dataDir = TestSupport.NewWorld();
        Statics();
    }

    /// <summary>The statics a level leaves set back, and the scenes the leave buttons load.</summary>
    void Statics()
    {
        FadeAnim.isFading = false;
        UnitHeroTower.SettingRallyPoint = false;
        UnitHeroTower.lastSettingTower = null;
        UICamera.hoveredObject = null;
        TitleUI.JBreaked = false;
        LevelDetailUI.LevelHardFactor = 1f;
        // Empty builders, so loading either scene does nothing except change
        // Application.loadedLevelName, which is what the leave-button checks read.
        Host.RegisterScene("WorldMap", delegate { });
        Host.RegisterScene("Shop", delegate { });
    }

    // ---- the level scene ----

    class Level
    {
        /// <summary>
        /// Handles to the objects Scene builds, so tests assert on them directly instead of looking
        /// them up by name.
        /// </summary>
        public PlayerData save;
        public GameMainUI2 hud;
        public GameCircleMenu circle;
        public UILabel heart, money, wave, atk, killLabel, escapeLabel, winCount;
        public UISlider slider;
        public UISprite speedBg;
        public GameObject pauseMenu, winPanel, failPanel, bossPanel, bossBonus, winBonus, infoPanel;
        public GameObject starLeft, starRight, spawnBt, rangeRing, rallyRing, speedBt, arrowMark;
        public GameObject[] pads, showBonus;
        public GameObject trapSlot;
        public UILabel trapCount;
        public UISprite trapCircle;
        public UILabel[] notices;
    }

    static GameObject At(string name, Vector3 pos, GameObject parent = null)
    {
        // Obj makes the object, and the world position is set afterwards.
        GameObject go = Obj(name, parent);
        go.transform.position = pos;
        return go;
    }

    static TowerStat Stat(int cost, float damage, float range)
    {
        // Every stat gets one 1x1 texture in each override array, so neither array is null or
        // empty.
        TowerStat s = new TowerStat();
        s.cost = cost;
        s.damage = damage;
        s.range = range;
        s.overrideLevelActiveTex = new Texture2D[] { new Texture2D(1, 1) };
        s.overrideLevelInActiveTex = new Texture2D[] { new Texture2D(1, 1) };
        return s;
    }

    /// <summary>Level 2 (unlocked) entered from the map, as the scene "Level2"; reloads rebuild it.</summary>
    Level Start(_GameMode mode, int lives, int waves, int lifeCost, int traps = 3)
    {
        Obj("SwitchControl").AddComponent<FadeAnim>();
        // The save is loaded before the level is entered; the trap count written here is what the
        // HUD's trap label shows ("3" by default, "1" in the trap test).
        PlayerData save = LoadSave(true);
        save.currentLevel = 2;
        save.skillItem["trap"] = traps;
        BigMapUI.lastSelectID = 2;
        // Runs on each load of "Level2": it builds a fresh scene and attaches the same save object
        // from Start, which is not reloaded.
        Host.RegisterScene("Level2", delegate { level = Scene(mode, lives, waves, lifeCost); level.save = save; });
        Application.LoadLevel("Level2");
        // Three frames let the scene's components wake and start before the test reads any label.
        Host.RunFrames(3);
        return level;
    }

    /// <summary>
    /// Builds in order a camera, ground, the managers (each woken by Wake once the lambda has set
    /// its fields), the tower templates, two pads, a path, a creep, the skill items and the NGUI
    /// root. Templates such as the soldier, towers and creep are made inactive, so only their
    /// spawned copies take part in play. The UI root stays inactive until every reference is set.
    /// </summary>
    static Level Scene(_GameMode mode, int lives, int waveCount, int lifeCost)
    {
        Level L = new Level();
        GameObject center = Obj("CamCenter");
        center.tag = "CamCenter";
        GameObject cam = At("Main Camera", new Vector3(0, 20, -10));
        // Components added to an inactive object do not wake until it is activated, so TouchCamera
        // wakes with orb, center and bounds already set.
        cam.SetActive(false);
        cam.tag = "MainCamera";
        // The camera sits at (0,20,-10), and the direction (0,-20,10) points it exactly at the
        // origin.
        cam.transform.rotation = Quaternion.LookRotation(new Vector3(0, -20, 10));
        cam.AddComponent<Camera>();
        TouchCamera tc = cam.AddComponent<TouchCamera>();
        tc.orb = cam.AddComponent<MouseOrbit>();
        tc.center = center.transform;
        // The bounds of ±30 match the 60-by-60 ground collider below.
        tc.boundXLeft = tc.boundZBottom = -30;
        tc.boundXRight = tc.boundZTop = 30;
        cam.SetActive(true);

        GameObject ground = At("Ground", new Vector3(0, -0.5f, 0));
        // Taps and skill casts test against the terrain layer; each skill item's castLayer mask is
        // built from this same layer.
        ground.layer = LayerManager.LayerTerrain();
        ground.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

        L.rangeRing = Obj("RangeRing", null, false);
        L.rallyRing = Obj("RallyRing", null, false);
        Wake<GameControl>("GameControl", g =>
        {
            g.mode = mode;
            g.playerLife = lives;
            // Every level starts with 300 gold: "300" on the HUD, and 250 after a 50-gold arrow
            // tower.
            g.startingResource = 300;
            g.rangeIndicator = L.rangeRing;
            g.rallyIndicator = L.rallyRing;
        });
        Wake<UI>("UI", u => { });
        // The chained assignment gives all four lock fields one shared array of zeros, so a write
        // through one of them, such as ArrowLock[0] = 1 in the build test, is seen through all
        // four.
        Wake<LevelConfiger>("LevelConfiger", c => c.ArrowLock = c.PaoLock = c.MagicLock = c.BarrackLock = new int[4]);
        Wake<TechnicManager>("Technic", t => { });
        Wake<DynamicMovieCameraManager>("MovieCameras", m => { });

        // Towers: a barracks with one soldier, and an arrow tower with two upgrades.
        GameObject soldier = Obj("Soldier", null, false);
        soldier.tag = "Ally";
        // The barracks soldier gets 60 full HP.
        soldier.AddComponent<UnitHero>().HPAttribute.fullHP = 60;
        GameObject marker = Obj("MoveTarget", null, false);
        marker.AddComponent<SphereCollider>().radius = 0.2f;
        marker.AddComponent<Unit>();
        // The soldier's attack component uses the small marker as its move target template.
        soldier.AddComponent<UnitHeroAttack>().moveTargetPrefab = marker;
        Obj("Select", soldier);
        GameObject bk = Obj("Barracks", null, false);
        bk.AddComponent<BoxCollider>();
        UnitHeroTower barracks = bk.AddComponent<UnitHeroTower>();
        barracks.towerClass = _TowerClass.Barrack;
        // The barracks costs 70 (one of the costs drawn under the build buttons) and its single
        // upgrade 50.
        barracks.baseStat = Stat(70, 0, 5);
        barracks.upgradeStat.Add(Stat(50, 0, 5));
        barracks.spawnTotalNumber = 1;
        UnitSpawnWave squad = new UnitSpawnWave();
        // Both entries of the level prefab array are the same soldier, and one soldier is spawned
        // (spawnTotalNumber 1), which the rally check expects in spawnList.
        squad.unitLevelPrefab = new GameObject[] { soldier, soldier };
        squad.spawnNumber = 1;
        squad.spawnPos = Obj("Door", bk).transform;
        squad.rallyPos = Obj("Rally", bk).transform;
        barracks.waves = new UnitSpawnWave[] { squad };
        GameObject at = Obj("ArrowTower", null, false);
        at.AddComponent<BoxCollider>();
        UnitTower arrow = at.AddComponent<UnitTower>();
        arrow.towerClass = _TowerClass.Arrow;
        // The arrow tower costs 50, then 40 and 60 for its upgrades, so jumping from level 1 to 3
        // pays 100 (260 becomes 160 in the tower menu test); base damage 5 is the "5" on the info
        // panel.
        arrow.baseStat = Stat(50, 5, 4);
        arrow.upgradeStat.Add(Stat(40, 8, 4));
        arrow.upgradeStat.Add(Stat(60, 12, 4));
        // The texture names are the labels the IMGUI build menu draws, which Host.PressButton
        // matches: "Arrow" when affordable, "ArrowGrey" when not.
        arrow.icon = new Texture2D(1, 1) { name = "Arrow" };
        arrow.iconBW = new Texture2D(1, 1) { name = "ArrowGrey" };
        // The order fixes the indices: GetTower(0) and BuildTower 0 mean the barracks, 1 means the
        // arrow tower.
        Wake<BuildManager>("BuildManager", b => b.towers = new UnitTower[] { barracks, arrow });

        // The pads sit 8 units apart at x = -4 and x = 4, and their box colliders are what a tap
        // on a pad position hits.
        L.pads = new GameObject[] { At("Pad0", new Vector3(-4, 0, 0)), At("Pad1", new Vector3(4, 0, 0)) };
        foreach (GameObject p in L.pads)
        {
            p.AddComponent<BoxCollider>().size = new Vector3(2, 0.5f, 2);
            p.AddComponent<PlatformTD>();
        }

        // The creeps' road, across the field behind the platforms.
        PathTD path = Obj("Path").AddComponent<PathTD>();
        // A straight road of 20 units from x = -10 to x = 10 at z = 10; at moveSpeed 4 a creep
        // takes about 5 seconds to walk it, which is well inside the 10-second waits for a lost
        // life.
        path.waypoints = new Transform[] { At("W0", new Vector3(-10, 0, 10)).transform, At("W1", new Vector3(10, 0, 10)).transform };
        GameObject creep = Obj("Creep", null, false);
        creep.tag = "Enemy";
        creep.AddComponent<BoxCollider>();
        UnitCreep uc = creep.AddComponent<UnitCreep>();
        // 500 HP is enough that no tower here kills the creep before it escapes; the trap test
        // expects 350 after one trap hit.
        uc.HPAttribute.fullHP = 500;
        uc.moveSpeed = 4;
        // Each escaping creep costs this many lives: with 2 lives and lifeCost 2, one escape ends
        // the game; with 20 lives it leaves 18.
        uc.lifeCost = lifeCost;

        // Screen skills: the trap (item 2) on slot SMagic1; a cast hits the terrain.
        GameObject trap = Obj("Trap", null, false);
        SphereCollider trigger = trap.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        // The trap catches creeps through a trigger of radius 2 around where it is placed.
        trigger.radius = 2;
        trap.AddComponent<GroundTrap>();
        ScreenSkillItem[] items = new ScreenSkillItem[5];
        for (int k = 0; k < 5; k++)
        {
            items[k] = new ScreenSkillItem();
            // Every item's id equals its index; item 2 is the only one given an effect prefab, the
            // trap.
            items[k].id = k;
            items[k].cooldown = 10;
            items[k].buffPrefabs = new GameObject[0];
            items[k].costRes = new int[0];
            items[k].castLayer = 1 << LayerManager.LayerTerrain();
        }
        items[2].effectPrefab = trap;
        // Messages are "m0" to "m37", so each assertion can tell which entry was shown, for
        // example "m35" followed by the bonus, or "m6" and "m8" for the rally point.
        string[] messages = new string[38];
        for (int k = 0; k < messages.Length; k++)
            messages[k] = "m" + k;

        // ---- the NGUI root, asleep while it is built ----
        GameObject root = Obj("UI Root", null, false);
        GameObject topBar = Obj("TopBar", root);
        L.heart = Add<UILabel>("Heart", topBar);
        L.money = Add<UILabel>("Money", topBar);
        L.wave = Add<UILabel>("Wave", topBar);
        L.slider = Add<UISlider>("WaveSlider", topBar);
        L.slider.sliderValue = 0;   // the HUD only writes it when the wave fraction changes from 0
        L.speedBt = Obj("SpeedBt", root);
        L.speedBg = Add<UISprite>("Background", L.speedBt);
        Add<UISprite>("Cir", L.speedBt, false);
        UILabel speed = Add<UILabel>("Speed", L.speedBt);
        L.pauseMenu = Obj("PauseMenu", root, false);
        // The pause menu's iTweenEvent sits on a child named "Parent".
        Add<iTweenEvent>("Parent", L.pauseMenu);

        GameObject skillBar = Obj("SkillBar", root);
        GameObject magic = Obj("MagicPanel", skillBar);
        UISprite[] circles = new UISprite[5];
        UILabel[] counts = new UILabel[3];
        string[] slotNames = { "BMagic1", "BMagic2", "SMagic1", "SMagic2", "SMagic3" };
        // Slot k's cooldown circle goes to circles[circleOf[k]]: SMagic1 (k = 2) lands in
        // circles[1], which becomes trapCircle, and its count label in counts[0], the trap label.
        int[] circleOf = { 0, 4, 1, 2, 3 };
        for (int k = 0; k < 5; k++)
        {
            GameObject s = Obj(slotNames[k], magic);
            Obj("cross", s, false);
            Obj("Hint", s, false);
            circles[circleOf[k]] = Add<UISprite>("CDCircle", s);
            if (k >= 2)
                counts[k - 2] = Add<UILabel>("Count", s);
        }
        L.trapSlot = magic.transform.Find("SMagic1").gameObject;
        // skillID 2 ties this slot to items[2], the trap.
        L.trapSlot.AddComponent<ScreenSkillSlot>().skillID = 2;
        L.trapCount = counts[0];
        L.trapCircle = circles[1];
        GameObject[] icons = new GameObject[5];
        for (int k = 0; k < 5; k++)
            icons[k] = Obj("Icon" + k, Obj("IconParent" + k, root));
        Wake<ScreenSkillManager>("ScreenSkills", m => { m.items = items; m.cdCircles = circles; m.icons = icons; m.messageItems = messages; });

        L.circle = CircleMenu();

        L.spawnBt = Obj("SpawnButton", root);
        Obj("bg", L.spawnBt, false);
        Obj("Label", L.spawnBt, false);
        L.spawnBt.AddComponent<SpawnButton>();
        Wake<SpawnManager>("SpawnManager", s =>
        {
            // The door button given to SpawnManager is the same object CallWave sends clicks to.
            s.AllSpawnButton = new GameObject[] { L.spawnBt };
            s.waves = new Wave[waveCount];
            for (int i = 0; i < waveCount; i++)
            {
                s.waves[i] = new Wave();
                s.waves[i].creeps = new GameObject[] { creep };
                s.waves[i].path = path;
                // Every wave holds one creep on the same path, and the next wave comes 20 seconds
                // after the previous one.
                s.waves[i].timeToNextWave = 20;
            }
        });

        // No story in this level: the dialog closes at once and shows the skill bar and the door button.
        GameObject story = Obj("StoryUI", root);
        GameObject panel = Obj("Panel", story);
        Add<UISprite>("headtitle", panel);
        Add<UILabel>("name", panel);
        Add<UILabel>("content", panel);
        DialogUIManager dialog = story.AddComponent<DialogUIManager>();
        dialog.uiPanel = panel.AddComponent<UIPanel>();
        // Closing the dialog switches these objects, here the skill bar.
        dialog.switchObjWithStory = new GameObject[] { skillBar };

        GameObject notes = Obj("Notices", root);
        NGUINotify notify = notes.AddComponent<NGUINotify>();
        notify.grid = notes.AddComponent<UIGrid>();
        // One notice label, inactive at first; notices[0] is where the early-call bonus message is
        // read.
        notify.labels = L.notices = new UILabel[] { Add<UILabel>("Notice", notes, false) };
        L.notices[0].gameObject.AddComponent<TweenColor>().enabled = false;

        // The HUD gets every label, panel and button made above; the result panels below are
        // assigned to it in the same way.
        GameMainUI2 h = L.hud = Obj("HUD", root).AddComponent<GameMainUI2>();
        h.heartLabel = L.heart;
        h.moneyLabel = L.money;
        h.waveLabel = L.wave;
        h.waveSlider = L.slider;
        h.speedLabel = speed;
        h.speedBt = L.speedBt;
        h.pauseMenu = L.pauseMenu;
        h.topBar = topBar;
        h.skillPanel = skillBar;
        h.trapLabel = counts[0];
        h.eleckLabel = counts[1];
        h.stormLabel = counts[2];
        h.sfxCheck = Add<UICheckbox>("SFX", L.pauseMenu);
        h.bgmCheck = Add<UICheckbox>("BGM", L.pauseMenu);
        h.subTitleParent = Obj("SubTitles", root);
        // Three bonus markers, all inactive; boss mode shows the first one.
        L.showBonus = h.showBonus = new GameObject[] { Obj("Bonus1", topBar, false), Obj("Bonus2", topBar, false), Obj("Bonus3", topBar, false) };
        L.infoPanel = h.unitInfoPanel = Obj("UnitInfo", root, false);
        h.hpLabel = Add<UILabel>("HP", L.infoPanel);
        L.atk = h.atkLabel = Add<UILabel>("Atk", L.infoPanel);
        h.spdLabel = Add<UILabel>("Spd", L.infoPanel);
        h.shieldLabel = Add<UILabel>("Shield", L.infoPanel);
        h.globalArrow = Add<UITo3D>("Arrow", root, false);
        h.globalCross = Add<UITo3D>("Cross", root, false);
        // The arrow mark is the HUD's global arrow, shown once a rally point has been placed.
        L.arrowMark = h.globalArrow.gameObject;

        // Result panels.
        L.winPanel = h.winPanel = Obj("WinPanel", root, false);
        Add<iTweenEvent>("Parent", L.winPanel);
        // The win panel's bonus has a "No" label, where the gem count appears as "x 4".
        L.winBonus = h.winBonusPanel = Obj("WinBonus", L.winPanel, false);
        Add<UILabel>("No", L.winBonus);
        h.bigStar = Obj("BigStar", L.winPanel, false);
        L.starLeft = h.starLeft = Obj("StarLeft", L.winPanel, false);
        L.starRight = h.starRight = Obj("StarRight", L.winPanel, false);
        L.killLabel = h.killLabel = Add<UILabel>("Kill", L.winPanel);
        h.dieLabel = Add<UILabel>("Die", L.winPanel);
        L.escapeLabel = h.escapeLabel = Add<UILabel>("Escape", L.winPanel);
        L.failPanel = h.failPanel = Obj("FailPanel", root, false);
        GameObject failParent = Obj("Parent", L.failPanel);
        failParent.AddComponent<iTweenEvent>();
        // The fail panel's shop button sits at Parent/ShopButton, the path the game-over check
        // looks up.
        Obj("ShopButton", failParent);
        Obj("Spark", failParent);
        L.bossPanel = h.winBossPanel = Obj("WinBossPanel", root, false);
        Add<iTweenEvent>("Parent", L.bossPanel);
        L.winCount = h.winCountLabel = Add<UILabel>("WinCount", L.bossPanel);
        h.timeCostLabel = Add<UILabel>("TimeCost", L.bossPanel);
        // The boss bonus has a "gem" child and a "No" label, both inactive until a boss win.
        L.bossBonus = h.winBossBonusPanel = Obj("BossBonus", L.bossPanel, false);
        Obj("gem", L.bossBonus, false);
        Add<UILabel>("No", L.bossBonus, false);

        // Waking the whole UI at once, with every reference already set.
        root.SetActive(true);
        return L;
    }

    // ---- input and time ----

    /// <summary>The door button: the first tap selects it, the second calls the next wave.</summary>
    static void CallWave(Level L)
    {
        // Two clicks are needed: the first selects the button and the second calls the wave.
        L.spawnBt.SendMessage("OnButtonClick");
        L.spawnBt.SendMessage("OnButtonClick");
    }

    static void Until(Func<bool> done, float maxSeconds)
    {
        // Checks done before each frame and stops at maxSeconds * 30 frames (10 gives 300), then
        // asserts, so a condition still false fails the test.
        for (int i = 0; i < maxSeconds * 30 && !done(); i++)
            Host.RunFrames(1);
        Assert.True(done());
    }

    /// <summary>A needs-confirmation menu button: the first press selects it, the second uses it.</summary>
    static void Confirm(string text)
    {
        // If the button is missing, the failure message lists every label Host drew.
        Assert.True(Host.PressButton(text), "no button " + text + " in: " + string.Join(" | ", Host.Drawn));
        Assert.True(Host.PressButton(text));
    }

    static List<T> Active<T>() where T : Component
    {
        List<T> list = new List<T>();
        // Only components whose object is active in the hierarchy are kept, so the inactive
        // templates from Scene are never counted.
        foreach (T c in UnityEngine.Object.FindObjectsOfType(typeof(T)))
            if (c.gameObject.activeInHierarchy)
                list.Add(c);
        return list;
    }

    // ---- the battle's flow ----

    [Fact]
    public void Job18_HudShowsLivesMoneyAndWaves()
    {
        Level L = Start(_GameMode.Standard, 20, 2, 1);
        // Lives are shown as current/total and waves as called/total.
        Assert.Equal("20/20", L.heart.text);
        Assert.Equal("300", L.money.text);
        Assert.Equal("0/2", L.wave.text);
        Assert.Equal(0f, L.slider.sliderValue);
        Assert.Equal("3", L.trapCount.text);    // skill items owned, from the save

        CallWave(L);
        Host.RunFrames(1);
        Assert.Equal("1/2", L.wave.text);
        // After one of two waves, the slider reads 1/2 = 0.5.
        Assert.Equal(0.5f, L.slider.sliderValue);

        GameControl.GainResource(25);
        Host.RunFrames(1);
        Assert.Equal("325", L.money.text);

        // The first creep walks the 20-unit road and escapes, costing one life; one more frame
        // lets the HUD redraw.
        Until(() => GameControl.GetPlayerLife() == 19, 10);
        Host.RunFrames(1);
        Assert.Equal("19/20", L.heart.text);
        NoErrors();
    }

    [Fact]
    public void Job19_PauseStopsCreepsSpeedDoublesAndLeaveButtonsLoadScenes()
    {
        Level L = Start(_GameMode.Standard, 20, 2, 1);
        CallWave(L);
        Seconds(1);
        UnitCreep creep = Active<UnitCreep>()[0];

        // Pausing sets timeScale to 0, so one second later the creep has not moved at all.
        Click(L.hud, "OnPauseClick");
        Assert.True(L.pauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Vector3 held = creep.transform.position;
        Seconds(1);
        Assert.Equal(held, creep.transform.position);

        Click(L.hud, "ClosePauseMenu");
        Assert.False(L.pauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Seconds(0.5f);
        // At speed 4, half a second moves the creep about 2 units along x, more than the 1 unit
        // checked.
        Assert.True(creep.transform.position.x > held.x + 1);

        Click(L.hud, "OnSpeedClick");
        Assert.Equal(2f, Time.timeScale);
        // The speed button's background sprite shows the current speed: "pauseEmptyR" at 2x,
        // "pauseEmpty" at 1x.
        Assert.Equal("pauseEmptyR", L.speedBg.spriteName);
        Click(L.hud, "OnSpeedClick");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("pauseEmpty", L.speedBg.spriteName);
        Click(L.hud, "OnSpeedForceClick");
        Assert.Equal(2f, Time.timeScale);
        Click(L.hud, "ForceSpeedToNormal");
        Assert.Equal(1f, Time.timeScale);

        // Restart builds the level anew (gold back to the start); the others fade to their scenes.
        GameControl.GainResource(-100);
        // The game runs at 2x with gold lowered before the restart, so the checks below show that
        // both are reset.
        Click(L.hud, "OnSpeedClick");
        Click(L.hud, "OnPauseMenuRestartClick");
        Assert.Equal("Level2", Application.loadedLevelName);
        // The restart reloaded "Level2", so the builder replaced level and the old L is left
        // behind.
        Assert.NotSame(L, level);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(300, GameControl.GetResourceVal(0));

        Click(level.hud, "OnWinRestartLevelButton");
        GameMainUI2 before = level.hud;
        // The win-restart button fades first, so the reload happens only after waiting 1.5
        // seconds, and the HUD is then a new one.
        Seconds(1.5f);
        Assert.Equal("Level2", Application.loadedLevelName);
        Assert.NotSame(before, level.hud);

        Click(level.hud, "OnPauseMenuQuitClick");
        Seconds(1.5f);
        Assert.Equal("WorldMap", Application.loadedLevelName);

        // Loading the level directly puts a live HUD back in level before the next leave button is
        // tried.
        Application.LoadLevel("Level2");
        Click(level.hud, "OnWinContinueButton");
        Seconds(1.5f);
        Assert.Equal("WorldMap", Application.loadedLevelName);

        Application.LoadLevel("Level2");
        Click(level.hud, "OnGoShopClick");
        Seconds(1.5f);
        Assert.Equal("Shop", Application.loadedLevelName);
        NoErrors();
    }

    [Fact]
    public void Job20_WavesWalkEarlyCallPaysBonusEscapeCostsALife()
    {
        Level L = Start(_GameMode.Standard, 20, 3, 1);
        Assert.Equal(0, SpawnManager.spawnManager.currentWave);
        Assert.Empty(Active<UnitCreep>());

        CallWave(L);
        Assert.Equal(1, SpawnManager.GetCurrentWaveID());
        UnitCreep first = Active<UnitCreep>()[0];
        // The first creep appears at the first waypoint and is already past x = -8 one second
        // later.
        Assert.True(Flat(first.transform.position, new Vector3(-10, 0, 10)) < 0.5f);
        Seconds(1);
        Assert.True(first.transform.position.x > -8);
        Assert.Equal(300, GameControl.GetResourceVal(0));   // no bonus for the first wave

        // Calling wave 2 early in story mode pays 5-10 gold and says so.
        CallWave(L);
        Assert.Equal(2, SpawnManager.spawnManager.currentWave);
        // The bonus is the gold above 300: 5 to 10, shown as messages[35] followed by "+" and the
        // amount.
        int bonus = GameControl.GetResourceVal(0) - 300;
        Assert.InRange(bonus, 5, 10);
        Assert.Equal("m35+" + bonus, L.notices[0].text);
        Assert.Equal(2, Active<UnitCreep>().Count);

        Until(() => GameMainUI2.escapeNo == 1, 10);
        Assert.Equal(19, GameControl.GetPlayerLife());
        // An escaped creep loses a life and has its object deactivated.
        Assert.False(first.gameObject.activeSelf);
        Until(() => GameMainUI2.escapeNo == 2, 5);
        Assert.Equal(18, GameControl.GetPlayerLife());
        // With both creeps escaped, the current wave is cleared and the next one comes after its
        // 20-second timer.
        Assert.True(SpawnManager.spawnManager.CurrentWaveCleared());
        Until(() => SpawnManager.spawnManager.currentWave == 3, 20);   // the next wave comes on its own, 20 s after

        // With every wave out, a call starts nothing and pays nothing.
        int gold = GameControl.GetResourceVal(0);
        CallWave(L);
        Assert.Equal(gold, GameControl.GetResourceVal(0));
        NoErrors();
    }

    [Fact]
    public void Job32_GameOverFailWinStarsAndBossWin()
    {
        // Losing every life shows the fail panel.
        Level L = Start(_GameMode.Standard, 2, 1, 2);
        CallWave(L);
        Until(() => L.failPanel.activeSelf, 10);
        // Two lives minus one escape at lifeCost 2 leaves 0, which ends the game and shows the
        // fail panel instead of the win panel.
        Assert.Equal(0, GameControl.GetPlayerLife());
        Assert.Equal(_GameState.Ended, GameControl.gameState);
        Assert.False(L.winPanel.activeSelf);
        Assert.False(L.failPanel.transform.Find("Parent/ShopButton").gameObject.activeSelf);

        // Clearing the last wave with 18 lives: three stars, next level, collected gems, all saved.
        Fresh();
        L = Start(_GameMode.Standard, 20, 1, 2);
        // The gem count set here before the win is what the win bonus shows ("x 4") and what is
        // saved.
        GameMainUI2.spawnedGems = 4;
        CallWave(L);
        Until(() => L.winPanel.activeSelf, 10);
        Assert.Equal(18, GameControl.GetPlayerLife());
        Assert.False(L.failPanel.activeSelf);
        Assert.True(L.starLeft.activeSelf && L.starRight.activeSelf);
        // One escape is shown in the escape label; 20 lives minus 2 leaves 18, the case tested
        // here for three stars.
        Assert.Equal("1", L.escapeLabel.text);
        Assert.Equal("x 4", L.winBonus.transform.Find("No").GetComponent<UILabel>().text);
        PlayerData saved = LoadSave(true);
        // Three stars go into entry 0 for Level2, and the next level, 3, becomes current.
        Assert.Equal(3, (int)saved.levelStar["Level2"][0]);
        Assert.Equal(3, (int)saved.currentLevel);
        Assert.Equal(4, (int)saved.gems);

        // A boss-mode win counts the win and pays the first-win bonus.
        Fresh();
        L = Start(_GameMode.Boss, 20, 1, 1);
        // In boss mode the speed button is hidden and the first bonus marker is shown.
        Assert.False(L.speedBt.activeSelf);
        Assert.True(L.showBonus[0].activeSelf);
        CallWave(L);
        Until(() => L.bossPanel.activeSelf, 10);
        Assert.False(L.winPanel.activeSelf);
        Assert.Equal("1", L.winCount.text);
        Assert.True(L.bossBonus.transform.Find("gem").gameObject.activeSelf);
        // A boss win counts as win 1, pays 5 gems, and records 1 in entry 3 of Level2's stars.
        Assert.Equal("x 5", L.bossBonus.transform.Find("No").GetComponent<UILabel>().text);
        saved = LoadSave(true);
        Assert.Equal(1, (int)saved.levelStar["Level2"][3]);
        Assert.Equal(5, (int)saved.gems);
        NoErrors();
    }

    // ---- building, the tower menu, screen skills ----

    [Fact]
    public void Job21_PlatformTapBuildsAffordableTowerAndSaysWhyNot()
    {
        Level L = Start(_GameMode.Standard, 20, 1, 1);
        Vector3 pad = L.pads[0].transform.position;
        Tap(pad);
        Assert.True(CircularMenu._instance.menuIsActive);
        // Tapping a pad opens the circle menu and records the pad's position as the build spot.
        Assert.Equal(pad, BuildManager.GetBuildInfo().position);
        Assert.Contains("50", Host.Drawn);     // the costs under the build buttons
        Assert.Contains("70", Host.Drawn);

        // The arrow tower's button: selecting it shows its range, using it builds.
        Assert.True(Host.PressButton("Arrow"));
        Assert.True(L.rangeRing.activeSelf);
        Assert.Equal(pad, L.rangeRing.transform.position);
        Assert.True(Host.PressButton("Arrow"));
        List<UnitTower> built = Active<UnitTower>();
        Assert.Single(built);
        Assert.True(built[0].IsBuilt());
        Assert.Equal(_TowerClass.Arrow, built[0].towerClass);
        Assert.Equal(pad, built[0].transform.position);
        // 300 minus the arrow tower's 50.
        Assert.Equal(250, GameControl.GetResourceVal(0));
        Assert.False(CircularMenu._instance.menuIsActive);
        Assert.False(L.rangeRing.activeSelf);

        // Too little gold: the button turns grey and cannot be used; the build it sends, made anyway, says why.
        GameControl.GainResource(-220);
        Tap(L.pads[1].transform.position);
        Confirm("ArrowGrey");
        Assert.Single(Active<UnitTower>());
        // The build message is sent straight to the menu, skipping the grey button; the build is
        // refused with the message shown, and no gold is spent.
        L.circle.gameObject.SendMessage("BuildTower", 1);
        Host.RunFrames(1);
        Assert.Equal("Insufficient resource", UI.messages[UI.messages.Count - 1]);
        Assert.Contains("Insufficient resource", Host.Drawn);
        Assert.Single(Active<UnitTower>());
        Assert.Equal(30, GameControl.GetResourceVal(0));

        // A tower class the level locks shows the lock and cannot be pressed, gold or not.
        GameControl.GainResource(220);
        // The lock is set through the shared lock array, and the menu then draws the lockedTex
        // name for the class.
        LevelConfiger._instance.ArrowLock[0] = 1;
        L.circle.lockedTex = new Texture2D(1, 1);
        L.circle.lockedTex.name = "Locked";
        Tap(L.pads[1].transform.position);
        Confirm("Locked");
        Assert.Single(Active<UnitTower>());
        Assert.Equal(250, GameControl.GetResourceVal(0));
        NoErrors();
    }

    [Fact]
    public void Job22_TowerMenuUpgradeJumpSellAndRallyPoint()
    {
        Level L = Start(_GameMode.Standard, 20, 1, 1);
        PlatformTD pad0 = L.pads[0].GetComponent<PlatformTD>(), pad1 = L.pads[1].GetComponent<PlatformTD>();
        // Towers built by BuildTowerPointNBuildAuto are not charged: gold is still 300 before the
        // 40-gold upgrade, which leaves 260.
        UnitTower t1 = BuildManager.BuildTowerPointNBuildAuto(BuildManager.GetTower(1), pad0.transform.position, pad0);
        Host.RunFrames(1);

        // Tapping a tower selects it, opens its menu and its info.
        Tap(t1.transform.position);
        Assert.Same(t1, UI.ui.currentSelectedTower);
        Assert.Contains("U", Host.Drawn);
        Assert.Contains("U+3", Host.Drawn);
        Assert.Contains("S", Host.Drawn);
        // The arrow tower's menu offers "U", "U+3" and "S", but no "R", which only a barracks
        // gets.
        Assert.DoesNotContain("R", Host.Drawn);
        Assert.True(L.infoPanel.activeSelf);
        Assert.Equal("5", L.atk.text);

        Confirm("U");
        Assert.Equal(2, t1.GetLevel());
        // Upgrading closes the selection and the info panel.
        Assert.Equal(260, GameControl.GetResourceVal(0));
        Assert.Null(UI.ui.currentSelectedTower);
        Assert.False(L.infoPanel.activeSelf);
        Tap(t1.transform.position);
        // At level 2 only one upgrade is left, so the jump button is not drawn.
        Assert.DoesNotContain("U+3", Host.Drawn);
        Tap(t1.transform.position);     // the same tower again closes its menu
        Assert.False(CircularMenu._instance.menuIsActive);

        // Jump to level 3 pays both upgrades; a capped tower offers only the sale.
        UnitTower t2 = BuildManager.BuildTowerPointNBuildAuto(BuildManager.GetTower(1), pad1.transform.position, pad1);
        Host.RunFrames(1);
        Tap(t2.transform.position);
        Confirm("U+3");
        Assert.Equal(3, t2.GetLevel());
        Assert.Equal(160, GameControl.GetResourceVal(0));
        Tap(t2.transform.position);
        // At level 3 there is nothing left to upgrade; selling returns GetTowerSellValue()[0],
        // read before the sale.
        Assert.DoesNotContain("U", Host.Drawn);
        int refund = t2.GetTowerSellValue()[0];
        Assert.True(refund > 0);
        Confirm("S");
        Host.RunFrames(1);
        // After the sale, the tower is either destroyed or inactive.
        Assert.True(t2 == null || !t2.gameObject.activeSelf);
        Assert.Equal(160 + refund, GameControl.GetResourceVal(0));

        // "R" on a barracks, then a ground tap: the rally point moves there and the soldier walks to it.
        UnitHeroTower bk = (UnitHeroTower)BuildManager.BuildTowerPointNBuildAuto(BuildManager.GetTower(0), pad1.transform.position, pad1);
        // The barracks goes on the pad freed by the sale; the rally is tested only once its one
        // soldier is in spawnList.
        Until(() => bk.spawnList.Count == 1, 5);
        Tap(bk.transform.position);
        Assert.True(Host.PressButton("R"));
        Assert.True(UnitHeroTower.SettingRallyPoint);
        Assert.Equal("m6", UI.messages[UI.messages.Count - 1]);
        Host.RunFrames(1);
        Assert.True(L.rallyRing.activeSelf);
        Vector3 rally = new Vector3(2, 0, 3);
        Tap(rally);
        Assert.False(UnitHeroTower.SettingRallyPoint);
        Assert.False(L.rallyRing.activeSelf);
        // A ground tap while a rally point is being set moves the barracks' rally point to the
        // tap, hides the ring and shows the arrow mark.
        Assert.True(Flat(bk.realRallyPos, rally) < 0.1f);
        Assert.True(L.arrowMark.activeSelf);
        Assert.Contains("m8", UI.messages);
        Seconds(4);
        // Within four seconds the soldier has walked to within 1.5 units of the new rally point.
        Assert.True(Flat(bk.spawnList[0].transform.position, rally) < 1.5f);
        NoErrors();
    }

    [Fact]
    public void Job30_TrapIsArmedPlacedHitsACreepAndIsSaved()
    {
        // The last argument gives the save one trap, so the slot holds only one.
        Level L = Start(_GameMode.Standard, 20, 1, 1, 1);
        Assert.Equal("1", L.trapCount.text);

        // Clicking the slot arms the trap: the cross is shown and messages[3] is posted.
        L.trapSlot.SendMessage("OnSlotClick", L.trapSlot);
        Assert.True(ScreenSkillManager._instance.usingSkill);
        Assert.True(L.trapSlot.transform.Find("cross").gameObject.activeSelf);
        Assert.Equal("m3", UI.messages[UI.messages.Count - 1]);

        // A tap on the road places the trap and uses the last item.
        CallWave(L);
        // (0, 0, 10) lies on the road between the two waypoints, and the tap there places the
        // trap.
        Tap(new Vector3(0, 0, 10));
        Assert.Single(Active<GroundTrap>());
        Assert.False(ScreenSkillManager._instance.usingSkill);
        Assert.Contains("m0", UI.messages);
        Assert.Equal("0", L.trapCount.text);
        // After its last item is used, the slot's cooldown circle stays full.
        Assert.Equal(1f, L.trapCircle.fillAmount);

        // The creep walking in is caught and hurt.
        UnitCreep creep = Active<UnitCreep>()[0];
        // The creep from x = -10 reaches the trap at x = 0 in about 2.5 seconds, and one hit
        // leaves it at 350 of 500 HP.
        Until(() => creep.HPAttribute.HP < 500, 6);
        Assert.Equal(350f, creep.HPAttribute.HP);
        // The used item is already saved as zero.
        Assert.Equal(0, (int)LoadSave(true).skillItem["trap"]);

        // With no items left the slot stays disarmed and keeps its empty look.
        L.trapSlot.SendMessage("OnSlotClick", L.trapSlot);
        Assert.False(ScreenSkillManager._instance.usingSkill);
        Assert.False(L.trapSlot.transform.Find("cross").gameObject.activeSelf);
        Seconds(1);
        // A second later the circle is still full and the count still 0, so no cooldown was
        // started.
        Assert.Equal(1f, L.trapCircle.fillAmount);
        Assert.Equal("0", L.trapCount.text);
        NoErrors();
    }
}
