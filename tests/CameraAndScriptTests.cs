/*
 * Exercises the level camera rig and a set of small behaviours against a simulated host. Each test
 * builds objects, feeds touches or messages, advances time with Host.RunFrames and asserts the
 * resulting transforms, flags and recorded sounds. Battle assembles the shared scene and stores
 * the rig parts in fields that the camera tests read. MoviePrefab builds the cinematic prefabs
 * that Battle hands to the movie manager. The constructor clears static state first, because xUnit
 * builds a new instance for each test but statics outlive it. Timing expectations are written as
 * frame counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Cameras (job 34) and the small scripts (job 35), built as a level scene joins them: the main
/// camera with TouchCamera, MouseOrbit and ShakeCamera around a "CamCenter" pivot, the NGUI camera,
/// the radial menu, the dialog, discovery and movie managers and the HUD; touches come from the host.
/// </summary>
public class CameraAndScriptTests : WorldTest
{
    /// <summary>
    /// Rig parts filled in by Battle; they stay null in tests that never call it, such as the
    /// BobShow and job 35 tests.
    /// </summary>
    GameObject cam;
    Transform pivot;
    TouchCamera touch;
    MouseOrbit orbit;
    Camera uiCam;
    GameObject bossShow;
    DynamicMovieCameraManager movies;
    UISprite speedBackground;

    public CameraAndScriptTests()
    {
        // Static flags and recorders persist between tests in the same process, so they are reset
        // here; otherwise a Swiping flag or a played-sound list left over from an earlier test
        // would break the first asserts.
        BigMapUI.lastSelectID = 0;
        TouchCamera.Swiping = false;
        SoundManager.sfxMuted = false;
        SoundManager.playedSFX.Clear();
        AudioManager.sfxVolume = 1f;
        AudioManager.played.Clear();
    }

    // ---- scene building ----

    static T Add<T>(GameObject parent, string path) where T : Component
    {
        return TestSupport.Add<T>(parent, path);
    }

    /// <summary>
    /// A cinematic camera prefab: DynamicMovieCamera, its ORNavigation, and one path (ORPath +
    /// ORPathConfig) through three waypoints around the unit it is parented to.
    /// </summary>
    static GameObject MoviePrefab(string name, float duration, params float[] cues)
    {
        GameObject root = Go(name, Hidden("Prefabs"));
        DynamicMovieCamera dmc = root.AddComponent<DynamicMovieCamera>();
        ORNavigation nav = Add<ORNavigation>(root, "Navi");
        GameObject path = Go("Path", root);
        ORPath p = path.AddComponent<ORPath>();
        // Cue points come from the caller; the boss prefab is built with none.
        p.cuePoints = cues;
        ORPathConfig config = path.AddComponent<ORPathConfig>();
        config.duration = duration;
        // Three waypoints to the left, behind-and-above, and right of the parent unit, 8 to 10
        // units out.
        Go("P0", path).transform.localPosition = new Vector3(-8, 4, -8);
        Go("P1", path).transform.localPosition = new Vector3(0, 6, -10);
        Go("P2", path).transform.localPosition = new Vector3(8, 4, -8);
        nav.pathConfig = config;
        dmc.naviRoot = nav;
        dmc.pathGroup = new ORPath[] { p };
        return root;
    }

    /// <summary>A level scene with its camera rig, UI camera, menu, managers and HUD, run until the dialog closed.</summary>
    void Battle(GameObject playerMovie = null, GameObject bossMovie = null)
    {
        // Game-wide objects are created before the camera rig and UI; PlayerData gets the bundled
        // resource text, a save file name and the commondata string as given.
        PlayerData pd = Add<PlayerData>(null, "PlayerData");
        pd.tasset = TestSupport.ResourceText("PlayerData");
        pd.fpath = "save.dat";
        pd.commondata = "camera-key";
        Add<GameControl>(null, "GameControl");
        Add<SpawnManager>(null, "SpawnManager");

        // Tagged CamCenter and also assigned to orbit.target and touch.center; the camera tests
        // measure everything relative to this transform.
        GameObject center = Go("CamCenter");
        center.tag = "CamCenter";
        pivot = center.transform;
        // The camera object is configured while hidden and only activated at the end of the block,
        // so its components start with target, limits and bounds already set.
        cam = Hidden("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Add<Camera>(cam, "OverlayCamera");
        orbit = cam.AddComponent<MouseOrbit>();
        orbit.target = pivot;
        // Orbit starts at its far limit of 60 with pitch 45; the pinch test expects zooming out to
        // stop back at 60.
        orbit.nearLimit = 20;
        orbit.farLimit = 60;
        orbit.distance = 60;
        orbit.yMinLimit = 20;
        orbit.y = 45;
        touch = cam.AddComponent<TouchCamera>();
        touch.center = pivot;
        touch.orb = orbit;
        // Pan bounds are ±10 on x and z; the swipe test drags far enough to hit the right bound.
        touch.boundXLeft = -10;
        touch.boundXRight = 10;
        touch.boundZBottom = -10;
        touch.boundZTop = 10;
        cam.AddComponent<ShakeCamera>();
        cam.SetActive(true);

        // This is the UI camera that the hero and boss tests expect to be off during a cinematic
        // and back on afterwards.
        uiCam = Add<Camera>(null, "UI Root/Camera");
        uiCam.gameObject.AddComponent<UICamera>();

        GameObject menuGo = Go("CircleMenu");
        CircularMenu menu = menuGo.AddComponent<CircularMenu>();
        menu.menuCategories.Add(new CircularMenuCategory(menu));
        menuGo.AddComponent<GameCircleMenu>().menu = menu;

        // Skill bar with two B slots and three S slots, each S slot carrying a CDCircle sprite;
        // the dialog and the HUD below both reference this bar.
        GameObject bar = Go("SkillBar");
        foreach (string n in new string[] { "BMagic1", "BMagic2" })
        {
            Go("MagicPanel/" + n, bar);
        }
        for (int i = 1; i <= 3; i++)
        {
            Add<UISprite>(bar, "MagicPanel/SMagic" + i + "/CDCircle");
        }

        // Dialog is built hidden with its panel, title, name and content children, then activated;
        // the bar is listed in switchObjWithStory.
        GameObject dlgGo = Hidden("Dialog");
        UIPanel panel = Add<UIPanel>(dlgGo, "Panel");
        Add<UISprite>(dlgGo, "Panel/headtitle");
        Add<UILabel>(dlgGo, "Panel/name");
        Add<UILabel>(dlgGo, "Panel/content");
        DialogUIManager dlg = dlgGo.AddComponent<DialogUIManager>();
        dlg.uiPanel = panel;
        dlg.switchObjWithStory = new GameObject[] { bar };
        dlgGo.SetActive(true);

        Add<ScreenSkillManager>(null, "ScreenSkills").enabled = false;     // only its counts are read here

        GameObject discGo = Hidden("Discovery");
        DiscoveryUI disc = discGo.AddComponent<DiscoveryUI>();
        disc.infoPanel = Hidden("Info", discGo);
        discGo.SetActive(true);

        // HUD labels and speed sprites are wired into GameMainUI2; speedBackground is also kept in
        // a field so the hero test can read its sprite name after the cinematic.
        GameObject hud = Hidden("HUD");
        GameMainUI2 ui = hud.AddComponent<GameMainUI2>();
        ui.heartLabel = Add<UILabel>(hud, "Heart");
        ui.moneyLabel = Add<UILabel>(hud, "Money");
        ui.waveLabel = Add<UILabel>(hud, "Wave");
        ui.waveSlider = Add<UISlider>(hud, "WaveSlider");
        ui.speedLabel = Add<UILabel>(hud, "Speed/Label");
        Add<UISprite>(hud, "Speed/Cir");
        speedBackground = Add<UISprite>(hud, "Speed/Background");
        ui.trapLabel = Add<UILabel>(hud, "Trap");
        ui.eleckLabel = Add<UILabel>(hud, "Eleck");
        ui.stormLabel = Add<UILabel>(hud, "Storm");
        ui.skillPanel = bar;
        // BossShow holds two iTweenEvents on one Show child, named move and moveout; the boss test
        // looks both up by those names.
        bossShow = Hidden("BossShow", hud);
        Add<iTweenEvent>(bossShow, "Show").tweenName = "move";
        Add<iTweenEvent>(bossShow, "Show").tweenName = "moveout";
        ui.bossShow = bossShow;
        hud.SetActive(true);

        // Either movie prefab may be null; each test passes only the one it plays.
        movies = Add<DynamicMovieCameraManager>(null, "Movies");
        movies.DynamicPlayerCameraPrefab = playerMovie;
        movies.DynamicBossCameraPrefab = bossMovie;

        // Three frames let the components start up, so every test begins from this settled state.
        Host.RunFrames(3);
    }

    static void Near(float expected, float actual, float tolerance = 0.01f)
    {
        // Absolute-difference check with a default tolerance of 0.01; the failure message reports
        // both values.
        Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + ", got " + actual);
    }

    void SeesFromOrbit()
    {
        // The camera must sit orbit.distance from the pivot, within 0.01, after any pan, zoom or
        // twist, i.e. on its orbit sphere.
        Near(orbit.distance, Vector3.Distance(cam.transform.position, pivot.position));
    }

    static void LooksAt(Transform eye, Vector3 point)
    {
        // Both vectors have length 1, so a gap under 0.01 means the forward direction is within
        // about 0.6 degrees of the point.
        Vector3 want = (point - eye.position).normalized;
        Assert.True(Vector3.Distance(eye.forward, want) < 0.01f, "camera does not face the unit");
    }

    // ---- job 34: cameras ----

    [Fact]
    public void Job34_SwipePansPivotWithinBounds()
    {
        Battle();
        // The pivot starts at the origin and the camera starts on its orbit.
        Assert.Equal(0f, pivot.position.x);
        SeesFromOrbit();

        // One finger dragged 30 pixels left per frame: the map follows it, the pivot goes right.
        Host.SetTouches(new Vector2(600, 300));
        Host.RunFrames(1);
        // Three 30-pixel steps move the finger 90 pixels in all, and the pivot then sits at x 7.5,
        // so at distance 60 the pan works out to 1 unit per 12 pixels.
        for (int i = 1; i <= 3; i++)
        {
            Host.SetTouches(new Vector2(600 - 30 * i, 300));
            Host.RunFrames(1);
        }
        Assert.True(TouchCamera.Swiping);
        Near(7.5f, pivot.position.x);
        // The pivot moves in the touch frame; the camera is only expected to catch up one frame
        // later.
        Host.RunFrames(1);
        Near(7.5f, cam.transform.position.x);
        SeesFromOrbit();

        // Dragging on stops at the right bound.
        for (int i = 4; i <= 12; i++)
        {
            Host.SetTouches(new Vector2(600 - 30 * i, 300));
            Host.RunFrames(1);
        }
        // Lifting all fingers ends the swipe, and two frames let Swiping clear and the camera
        // settle. By step 12 the finger has moved 360 pixels, 30 units at the rate above, so the
        // pivot is held at the bound of 10.
        Host.SetTouches();
        Host.RunFrames(2);
        Assert.False(TouchCamera.Swiping);
        Assert.Equal(10f, pivot.position.x);
        Assert.Equal(0f, pivot.position.z);
        Near(10f, cam.transform.position.x);
        // Panning must not push the pitch beyond its upper limit.
        Assert.True(orbit.y <= orbit.yMaxLimit);
        SeesFromOrbit();
        NoErrors();
    }

    [Fact]
    public void Job34_PinchZoomsAndTwistOrbits()
    {
        Battle();
        // Zoom starts at the far limit set in Battle.
        Near(60f, orbit.distance);

        // Two fingers spread apart: the camera comes closer and the pan bounds widen.
        for (int i = 0; i <= 3; i++)
        {
            // Fingers start 200 pixels apart and spread 40 more per frame to 320; distance is
            // expected to land between 45 and 55 and the right pan bound to grow past 10.
            Host.SetTouches(new Vector2(540 - 20 * i, 360), new Vector2(740 + 20 * i, 360));
            Host.RunFrames(1);
        }
        Host.RunFrames(1);
        Assert.True(orbit.distance < 55f && orbit.distance > 45f, "distance " + orbit.distance);
        Assert.True(touch.boundXRight > 10f);
        SeesFromOrbit();
        float near = orbit.distance;

        // Closing them moves it back out, up to the far limit.
        for (int i = 1; i <= 8; i++)
        {
            // Fingers start 320 apart and close 30 per frame to 80, well past where the spread
            // began, so distance is driven back out and held at the far limit of 60.
            Host.SetTouches(new Vector2(480 + 15 * i, 360), new Vector2(800 - 15 * i, 360));
            Host.RunFrames(1);
        }
        Host.SetTouches();
        Host.RunFrames(2);
        Assert.True(orbit.distance > near);
        Near(60f, orbit.distance);
        SeesFromOrbit();

        // Paused (time scale 0), a pinch leaves the camera where it is.
        Time.timeScale = 0;
        // The same spread as before, but with time scale 0 the camera is expected not to zoom at
        // all.
        for (int i = 0; i <= 3; i++)
        {
            Host.SetTouches(new Vector2(540 - 20 * i, 360), new Vector2(740 + 20 * i, 360));
            Host.RunFrames(1);
        }
        Host.SetTouches();
        Host.RunFrames(1);
        // Time.timeScale is global and the constructor does not reset it, so it is put back to 1
        // here.
        Time.timeScale = 1;
        Near(60f, orbit.distance);

        // Two fingers turned: the camera orbits the pivot; once they lift, the twist is over and one finger pans again.
        for (int i = 0; i <= 3; i++)
        {
            // One finger stays still while the other moves 60 pixels along screen y, turning the
            // pair; afterwards the orbit yaw x must exceed 5.
            Host.SetTouches(new Vector2(540, 360), new Vector2(740, 360 + 20 * i));
            Host.RunFrames(1);
        }
        Host.SetTouches();
        Host.RunFrames(2);
        Assert.True(orbit.x > 5f);
        SeesFromOrbit();
        // With the twist over, a single-finger drag pans again and the pivot leaves the origin by
        // more than a unit.
        for (int i = 0; i <= 3; i++)
        {
            Host.SetTouches(new Vector2(600 - 30 * i, 300));
            Host.RunFrames(1);
        }
        Assert.True(Vector3.Distance(Vector3.zero, pivot.position) > 1f);
        NoErrors();
    }

    [Fact]
    public void Job34_HeroCinematicFliesPathSlowsTimeAndGivesCameraBack()
    {
        // Hero cinematic lasting 3 seconds, with cue points 0.2 and 0.5 on its path.
        Battle(MoviePrefab("HeroCam", 3f, 0.2f, 0.5f));
        Camera main = cam.GetComponent<Camera>();
        Camera overlay = cam.transform.Find("OverlayCamera").GetComponent<Camera>();
        Vector3 home = cam.transform.position;
        Quaternion homeRot = cam.transform.rotation;
        int mask = main.cullingMask;
        GameObject hero = Go("Hero");
        hero.transform.position = new Vector3(5, 0, 5);
        Unit unit = hero.AddComponent<Unit>();
        BobShow bob = Add<BobShow>(hero, "Bob");
        bob.gameObject.AddComponent<Renderer>();
        bob.icons = new Texture[] { new Texture2D(8, 8) };

        // As a creep's special attack does: its bob, then the movie camera.
        unit.ShowBob(0);
        // Starting reports success and processing. During the movie the UI and overlay cameras are
        // expected off, and the main camera drops the NGUI layer bit while keeping layer 0.
        Assert.True(movies.StartPlayerMovieCamera(unit, true, 1f, null));
        Assert.True(movies.processing);
        Assert.True(bob.gameObject.activeSelf);
        Assert.False(uiCam.enabled);
        Assert.False(overlay.enabled);
        Assert.Equal(0, main.cullingMask & (1 << LayerManager.LayerNGUI()));
        Assert.Equal(1, main.cullingMask & 1);
        // The camera is expected at the first waypoint right away: P0's local (-8,4,-8) plus the
        // hero at (5,0,5) gives (-3,4,-3).
        Near(0f, Vector3.Distance(new Vector3(-3, 4, -3), cam.transform.position));

        // After 20 frames the camera has left P0, time runs at 0.15 and the camera still faces the
        // hero.
        Host.RunFrames(20);
        Assert.Equal(0.15f, Time.timeScale);
        Assert.True(Vector3.Distance(new Vector3(-3, 4, -3), cam.transform.position) > 0.1f);
        LooksAt(cam.transform, hero.transform.position);

        // At 220 frames normal speed is back while the movie is still running.
        Host.RunFrames(200);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(movies.processing);
        LooksAt(cam.transform, hero.transform.position);

        // By 260 frames the movie is over. The position, rotation, culling mask, camera states and
        // time scale captured before it must all be restored, and the HUD speed background reads
        // pauseEmpty.
        Host.RunFrames(40);
        Assert.False(movies.processing);
        Assert.Equal(home, cam.transform.position);
        Assert.Equal(homeRot, cam.transform.rotation);
        Assert.Equal(mask, main.cullingMask);
        Assert.True(uiCam.enabled);
        Assert.True(overlay.enabled);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("pauseEmpty", speedBackground.spriteName);
        NoErrors();
    }

    [Fact]
    public void Job34_BossEntranceRunsShowAndBanner()
    {
        // Only a 1-second boss movie is given. The boss is built hidden and then activated, so
        // BossShowCamera starts with the UnitCreep and the 3-second attack clip already in place.
        Battle(null, MoviePrefab("BossCam", 1f));
        Vector3 home = cam.transform.position;
        GameObject boss = Hidden("Boss");
        boss.transform.position = new Vector3(-4, 0, 6);
        boss.AddComponent<UnitCreep>();
        Animation anim = boss.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip();
        clip.length = 3f;
        anim.AddClip(clip, "attack");
        boss.AddComponent<BossShowCamera>();
        boss.SetActive(true);

        // After 36 frames the boss plays attack on layer 100 but the movie has not begun; six
        // frames later it is running, with the UI camera off and the camera facing the boss.
        Host.RunFrames(36);
        Assert.True(anim.IsPlaying("attack"));
        Assert.Equal(100, anim["attack"].layer);
        Assert.False(movies.processing);

        Host.RunFrames(6);
        Assert.True(movies.processing);
        Assert.False(uiCam.enabled);
        LooksAt(cam.transform, boss.transform.position);
        Assert.False(bossShow.activeSelf);

        // At 106 frames the banner shows and both of its tweens play; 20 frames later the movie
        // has ended and the camera is back home.
        Host.RunFrames(64);
        Assert.True(bossShow.activeSelf);
        GameObject show = bossShow.transform.Find("Show").gameObject;
        Assert.True(iTweenEvent.GetEvent(show, "move").playing);
        Assert.True(iTweenEvent.GetEvent(show, "moveout").playing);
        Assert.True(movies.processing);

        Host.RunFrames(20);
        Assert.False(movies.processing);
        Assert.True(uiCam.enabled);
        Assert.Equal(home, cam.transform.position);
        NoErrors();
    }

    [Fact]
    public void Job34_BobShowScalesInAndHidesItself()
    {
        GameObject unitGo = Go("Creep");
        Unit unit = unitGo.AddComponent<Unit>();
        BobShow bob = Add<BobShow>(unitGo, "Bob");
        Renderer r = bob.gameObject.AddComponent<Renderer>();
        Texture icon = new Texture2D(8, 8);
        bob.icons = new Texture[] { icon };
        // Enabled before ShowBob: it hides itself.
        Assert.False(bob.gameObject.activeSelf);

        // Showing icon 0 puts that texture on the renderer's material and starts the scale at
        // zero.
        unit.ShowBob(0);
        Assert.True(bob.gameObject.activeSelf);
        Assert.Same(icon, r.material.mainTexture);
        Assert.Equal(Vector3.zero, bob.transform.localScale);

        // By frame 7 the scale has passed its 0.6 target; by frame 16 it has settled there within
        // 0.001.
        Host.RunFrames(7);
        Assert.True(bob.transform.localScale.x > 0.6f);     // the elastic ease overshoots
        Host.RunFrames(9);
        Near(0.6f, bob.transform.localScale.x, 0.001f);
        // It holds at 0.6 and stays visible through frame 56, then hides and returns to zero scale
        // by frame 71.
        Host.RunFrames(40);
        Near(0.6f, bob.transform.localScale.y, 0.001f);
        Assert.True(bob.gameObject.activeSelf);
        Host.RunFrames(15);
        Assert.False(bob.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, bob.transform.localScale);
        NoErrors();
    }

    // ---- job 35: small scripts ----

    [Fact]
    public void Job35_AnimSpeedSetsDefaultClipSpeed()
    {
        // Wave is the default clip and idle is only added; after one frame only the default clip
        // is expected to have speed 3.
        GameObject go = Hidden("Flag");
        Animation anim = go.AddComponent<Animation>();
        AnimationClip wave = new AnimationClip();
        wave.name = "wave";
        anim.clip = wave;
        anim.AddClip(new AnimationClip(), "idle");
        go.AddComponent<AnimSpeed>().spd = 3f;
        go.SetActive(true);
        Host.RunFrames(1);
        Assert.Equal(3f, anim["wave"].speed);
        Assert.Equal(1f, anim["idle"].speed);
        NoErrors();
    }

    [Fact]
    public void Job35_AutoPlaySfxPlaysOnLaterEnables()
    {
        AudioClip boom = new AudioClip();
        // Without firstPlay the first enable is silent and only a re-enable plays; with firstPlay
        // set, the first enable already plays, bringing the count to 2.
        GameObject quiet = Hidden("Quiet");
        quiet.AddComponent<AutoPlaySfx>().clip = boom;
        quiet.SetActive(true);
        Assert.Empty(AudioManager.played);
        quiet.SetActive(false);
        quiet.SetActive(true);
        Assert.Single(AudioManager.played);

        GameObject loud = Hidden("Loud");
        AutoPlaySfx first = loud.AddComponent<AutoPlaySfx>();
        first.clip = boom;
        first.firstPlay = true;
        loud.SetActive(true);
        Assert.Equal(2, AudioManager.played.Count);
        NoErrors();
    }

    [Fact]
    public void Job35_AutoPlaySfx2PlaysOnStart()
    {
        AudioClip clip = new AudioClip();
        clip.name = "horn";
        GameObject go = Hidden("Horn");
        go.AddComponent<AutoPlaySfx2>().clip = clip;
        go.SetActive(true);
        // Nothing plays on enable; the clip name appears in SoundManager.playedSFX only after
        // frames have run.
        Assert.Empty(SoundManager.playedSFX);
        Host.RunFrames(2);
        Assert.Equal(new List<string> { "horn" }, SoundManager.playedSFX);
        NoErrors();
    }

    [Fact]
    public void Job35_UVScrollMatScrollsItsMaterial()
    {
        GameObject go = Hidden("River");
        Renderer r = go.AddComponent<Renderer>();
        r.materials = new Material[] { new Material(), new Material() };
        UVScrollMat scroll = go.AddComponent<UVScrollMat>();
        // Only material 1 is scrolled; material 0 must keep offset 0.
        scroll.matIndex = 1;
        scroll.scrollSpeedX = 0.5f;
        scroll.scrollSpeedY = 0.25f;
        go.SetActive(true);
        Host.RunFrames(30);
        // Offsets are expected to equal Time.time times the speeds; the third check ties that to
        // Time.time being about one second after these 30 frames, so x is 0.5.
        Near(Time.time * 0.5f, r.materials[1].mainTextureOffset.x, 0.0001f);
        Near(Time.time * 0.25f, r.materials[1].mainTextureOffset.y, 0.0001f);
        Near(0.5f, r.materials[1].mainTextureOffset.x);
        Assert.Equal(0f, r.materials[0].mainTextureOffset.x);
        NoErrors();
    }

    [Fact]
    public void Job35_FS_AddSomeClonesItselfEverySecond()
    {
        GameObject go = Go("Fish");
        // The tag is used to count copies: after 1 frame there are two objects, after 33 three,
        // and after 63 four.
        go.tag = "Respawn";
        go.AddComponent<FS_AddSome>();
        Host.RunFrames(1);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Respawn").Length);
        Host.RunFrames(32);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Respawn").Length);
        Host.RunFrames(30);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Respawn").Length);
        // Only the original spawns: the clones lost the script.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(FS_AddSome)));
        NoErrors();
    }

    [Fact]
    public void Job35_UtilitySetsActiveAndLayers()
    {
        GameObject root = Go("Root");
        GameObject leaf = Go("Child/Leaf", root);
        // The root keeps its own layer 0; only its descendants, Child and Leaf, take layer 5.
        Utility.SetLayerRecursively(root.transform, 5);
        Assert.Equal(0, root.layer);
        Assert.Equal(5, root.transform.Find("Child").gameObject.layer);
        Assert.Equal(5, leaf.layer);

        Assert.True(Utility.IsActive(root));
        // Deactivating the root also takes the leaf out of the active hierarchy, and reactivating
        // brings it back.
        Utility.SetActive(root, false);
        Assert.False(Utility.IsActive(root));
        Assert.False(leaf.activeInHierarchy);
        Utility.SetActive(root, true);
        Assert.True(leaf.activeInHierarchy);
        NoErrors();
    }

    class HoldRecorder : MonoBehaviour
    {
        /// <summary>
        /// Records each OnHold direction; it is reached by message name, so the private method
        /// still receives the calls.
        /// </summary>
        public List<Vector3> held = new List<Vector3>();

        void OnHold(Vector3 direction)
        {
            held.Add(direction);
        }
    }

    [Fact]
    public void Job35_VirtualArrowControlSendsDirectionWhileHeld()
    {
        HoldRecorder receiver = Add<HoldRecorder>(null, "Player");
        VirtualArrowControl arrow = Add<VirtualArrowControl>(null, "ArrowLeft");
        arrow.direction = Vector3.back;
        arrow.targetReceiver = receiver.gameObject;
        // While the arrow is not pressed, no direction is sent.
        Host.RunFrames(2);
        Assert.Empty(receiver.held);

        // OnPress true makes the arrow send its direction once per frame: three frames give three
        // entries of Vector3.back, and after OnPress false three more frames add nothing.
        arrow.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Host.RunFrames(3);
        Assert.Equal(new List<Vector3> { Vector3.back, Vector3.back, Vector3.back }, receiver.held);
        arrow.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        Host.RunFrames(3);
        Assert.Equal(3, receiver.held.Count);
        NoErrors();
    }

    [Fact]
    public void Job35_SelfDeactivatorReturnsToPool()
    {
        GameObject prefab = Go("Spark", Hidden("Prefabs"));
        prefab.AddComponent<SelfDeactivator>().duration = 0.5f;
        // Spawning the prefab through the pool returns an active instance at the given position.
        GameObject spark = ObjectPoolManager.Spawn(prefab, new Vector3(1, 0, 1), Quaternion.identity);
        Assert.True(spark.activeSelf);
        // With a 0.5-second duration the spark is still active after 12 frames and inactive after
        // 16.
        Host.RunFrames(12);
        Assert.True(spark.activeSelf);
        Host.RunFrames(4);
        Assert.False(spark.activeSelf);

        // Reused from the pool, it gets the full time again.
        Assert.Same(spark, ObjectPoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity));
        // The pool hands back the same object and its timer starts over, so the 12- and 16-frame
        // checks hold again.
        Host.RunFrames(12);
        Assert.True(spark.activeSelf);
        Host.RunFrames(4);
        Assert.False(spark.activeSelf);
        NoErrors();
    }
}
