/*
 * Builds small battle scenes from bare GameObjects, adding the game's components and setting their
 * inspector fields by hand, and then runs simulated time with Seconds or Host.RunFrames and taps
 * with Tap. The constructor lays down what every test shares: a tagged main camera looking down at
 * the origin, a terrain box whose top is at y = 0, a GameControl with 100 starting resource, and a
 * disabled HUD whose arrow and cross markers stay hidden. Prefabs are created inactive,
 * configured, and only then spawned or activated, so their components wake with the fields already
 * set. The assertions check HP, positions, resource totals and kill counters; a creep is worth 15,
 * so one kill takes the resource from 100 to 115. Each test ends with NoErrors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Battle jobs 23-29, 31 and 33: towers, barracks, reinforcements, the hero and the creeps fighting,
/// built as a level scene joins them (the game's components and the toolkit's, inspector fields
/// set), frames run, taps made. Every test also checks that nothing threw inside a frame.
/// </summary>
public class CombatTests : WorldTest
{
    /// <summary>
    /// The battle HUD. Tests hang the hero avatar and the alert sign on it and read its arrow
    /// marker.
    /// </summary>
    readonly GameMainUI2 ui;

    public CombatTests()
    {
        // A static field outlives each test instance, so a hero selected in an earlier test is
        // cleared here.
        UnitHero.lastSelectedHero = null;

        GameObject cam = Obj("Main Camera", new Vector3(0, 20, -10));
        // Camera.main finds cameras by the MainCamera tag; Job27 projects through it.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.rotation = Quaternion.LookRotation(new Vector3(0, -20, 10));

        GameObject terrain = Obj("Terrain", new Vector3(0, -0.5f, 0));
        terrain.layer = LayerManager.LayerTerrain();
        // The box is centred at y = -0.5 and is 1 high, so its top is at y = 0, where units stand
        // and ground taps land.
        terrain.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

        // A creep worth 15 on top of this 100 starting resource gives the 115 that several tests
        // assert.
        Wake<GameControl>("GameControl", g => { g.playerLife = 20; g.startingResource = 100; });

        // The battle HUD: only its markers and hero avatar are used here, so it stays disabled after Awake.
        ui = Obj("UI", Vector3.zero).AddComponent<GameMainUI2>();
        ui.enabled = false;
        ui.globalArrow = Wake<UITo3D>("Arrow", u => { });
        ui.globalCross = Wake<UITo3D>("Cross", u => { });
        ui.globalArrow.gameObject.SetActive(false);
        // Both markers start hidden; Job27 expects a ground order to show the arrow.
        ui.globalCross.gameObject.SetActive(false);
    }

    // ---- scene building ----

    static GameObject Obj(string name, Vector3 pos, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        // The position is world space, so children get absolute positions whatever their parent's
        // position is.
        go.transform.position = pos;
        return go;
    }

    /// <summary>An inactive object: a prefab, or a scene object set up before it wakes.</summary>
    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        // Components added to an inactive object do not wake until it is activated or spawned, so
        // their fields can be set first.
        go.SetActive(false);
        return go;
    }

    static AnimationClip Clip(string name, float length)
    {
        AnimationClip c = new AnimationClip();
        c.name = name;
        // Only the name and length matter here: clips are looked up by name, and the length sets
        // how long a swing or cast runs.
        c.length = length;
        return c;
    }

    static TowerStat Stat(int cost, float damage, float range, float cooldown)
    {
        TowerStat s = new TowerStat();
        s.cost = cost;
        s.damage = damage;
        s.range = range;
        s.cooldown = cooldown;
        return s;
    }

    /// <summary>A melee hero prefab (player hero or soldier) with its move marker.</summary>
    static GameObject HeroPrefab(bool player, float hp, float damage)
    {
        // Every melee unit is tagged Ally. Only the player hero is under user control, so only it
        // responds to taps.
        GameObject go = Prefab(player ? "Hero" : "Soldier");
        go.tag = "Ally";
        UnitHero h = go.AddComponent<UnitHero>();
        h.HPAttribute.fullHP = hp;
        h.userControl = player;
        UnitHeroAttack a = go.AddComponent<UnitHeroAttack>();
        a.attackMethod = _AttackMethod.Melee;
        a.targetMode = _TargetMode.Both;
        a.damage = damage;
        a.cooldown = 0.5f;
        // Camera shake is turned off so hits never move the camera that taps and projections go
        // through.
        a.shakeCamera = false;
        GameObject marker = Prefab("MoveTarget");
        marker.AddComponent<SphereCollider>().radius = 0.2f;
        marker.AddComponent<Unit>();
        // Ground orders place this small marker, which has a collider and a Unit, as the hero's
        // move target.
        a.moveTargetPrefab = marker;
        Obj("Select", Vector3.zero, go);
        return go;
    }

    /// <summary>Spawned from its pool as PlayerHeroManager does, holding its spawn point.</summary>
    static UnitHero SpawnHero(GameObject prefab, Vector3 pos)
    {
        UnitHero h = ObjectPoolManager.Spawn(prefab, pos, Quaternion.identity).GetComponent<UnitHero>();
        // The hold position is set to the spawn point, so the hero treats its spawn point as home
        // until it is ordered elsewhere.
        h.unitHeroAttack.lastHoldPos = pos;
        return h;
    }

    /// <summary>A creep as the spawner leaves it (no path: it stands), fighting back when damage > 0.</summary>
    static UnitCreep Creep(Vector3 pos, float hp, float damage = 0, bool aggressive = false, Action<GameObject> extra = null)
    {
        GameObject go = Prefab("Creep");
        go.tag = "Enemy";
        go.transform.position = pos;
        go.AddComponent<BoxCollider>();
        UnitCreep c = go.AddComponent<UnitCreep>();
        c.HPAttribute.fullHP = hp;
        c.value = 15;
        c.Aggressive = aggressive;
        if (damage > 0)
            go.AddComponent<UnitCreepAttack>().damage = damage;
        // The extra setup runs while the creep is still inactive, so components it adds (special
        // attacks, bars) wake configured.
        if (extra != null)
            extra(go);
        go.SetActive(true);
        // Init runs after activation, as the comment above describes for the spawner.
        c.Init();
        return c;
    }

    static UnitSpawnWave Wave(GameObject soldier, int count, Vector3 door, Vector3 rally)
    {
        UnitSpawnWave w = new UnitSpawnWave();
        w.unitLevelPrefab = new GameObject[] { soldier };
        w.spawnNumber = count;
        // Units come out 2 s apart unless a technic shortens this; Job24 expects 1 s.
        w.spawnUnitInterval = 2f;
        w.spawnPos = Obj("Door", door).transform;
        w.rallyPos = Obj("Rally", rally).transform;
        return w;
    }

    // ---- jobs ----

    [Fact]
    public void Job23_TowerKillsCreepInRange()
    {
        GameObject arrow = Prefab("Arrow");
        arrow.AddComponent<ShootObject>();
        GameObject towerPrefab = Prefab("ArrowTower");
        towerPrefab.AddComponent<BoxCollider>();
        UnitTower prefab = towerPrefab.AddComponent<UnitTower>();
        prefab.towerClass = _TowerClass.Arrow;
        prefab.shootObject = arrow;
        prefab.baseStat = Stat(50, 10, 6, 0.5f);
        prefab.upgradeStat.Add(Stat(60, 40, 6, 0.5f));
        // The tower prefab is entry 0 of the build list, which is the towerID given to AutoBuild.
        Wake<BuildManager>("BuildManager", b => b.towers = new UnitTower[] { prefab });
        GameObject pad = Obj("Platform", Vector3.zero);
        pad.AddComponent<BoxCollider>();
        pad.AddComponent<PlatformTD>();
        // It builds after 0.5 s and then upgrades to level 2, so the level-2 stat (40 damage)
        // applies.
        Wake<AutoBuildTower>("AutoBuild", a => { a.buildPos = pad.transform; a.delay = 0.5f; a.towerID = 0; a.toLevel = 2; });

        Seconds(2.5f);
        UnitTower tower = (UnitTower)UnityEngine.Object.FindObjectOfType(typeof(UnitTower));
        Assert.True(tower.IsBuilt());
        Assert.Equal(2, tower.GetLevel());
        Assert.Equal(40f, tower.GetDamage());
        // The resource is still the starting 100, so neither the build cost of 50 nor the upgrade
        // cost of 60 was taken.
        Assert.Equal(100, GameControl.GetResourceVal(0));   // built and upgraded free

        List<int> deaths = new List<int>();
        // The handler records the wave id of each unit that dies.
        Unit.DeadHandler onDead = w => deaths.Add(w);
        Unit.onDeadE += onDead;
        try
        {
            UnitCreep creep = Creep(new Vector3(4, 0, 0), 100);
            // The wave id is what onDeadE must report for this creep.
            creep.waveID = 3;
            Seconds(0.5f);
            Assert.Equal(60f, creep.HPAttribute.HP);    // one arrow of the level-2 damage landed
            Seconds(2);
            Assert.False(creep.gameObject.activeSelf);
            Assert.Equal(new List<int> { 3 }, deaths);
            // Three arrows of 40 take 100 HP down to 60, 20 and then below zero. The kill's 15
            // reward brings 100 to 115.
            Assert.Equal(115, GameControl.GetResourceVal(0));
            Assert.Equal(1, GameMainUI2.killNo);
        }
        finally
        {
            // The event is static, so the handler is removed even when an assertion fails, to keep
            // it out of later tests.
            Unit.onDeadE -= onDead;
        }
        NoErrors();
    }

    [Fact]
    public void Job24_BarracksSoldiersRallyFightACreepThatFightsBackAndUpgrade()
    {
        LoadSave().technic["bingying"].level = 1;     // +10% soldier HP
        Wake<TechnicManager>("Technic", t => { });
        GameObject soldier = HeroPrefab(false, 60, 10);
        // The veteran is level 2 of the barracks wave. After the upgrade its 90 HP plus the
        // technic's 10% gives the 99 asserted below.
        GameObject veteran = HeroPrefab(false, 90, 15);
        GameObject go = Prefab("Barracks");
        go.AddComponent<BoxCollider>();
        UnitHeroTower barracks = go.AddComponent<UnitHeroTower>();
        barracks.towerClass = _TowerClass.Barrack;
        barracks.baseStat = Stat(70, 0, 5, 1);
        barracks.upgradeStat.Add(Stat(50, 0, 5, 1));
        // Two soldiers come from a wave with its door at z = 2 and its rally point at (0, 0, 4).
        barracks.spawnTotalNumber = 2;
        UnitSpawnWave wave = Wave(soldier, 2, new Vector3(0, 0, 2), new Vector3(0, 0, 4));
        wave.unitLevelPrefab = new GameObject[] { soldier, veteran };
        barracks.waves = new UnitSpawnWave[] { wave };
        go.SetActive(true);
        barracks.Build();

        Seconds(3);
        List<UnitHeroAttack> squad = barracks.spawnList;
        Assert.Equal(2, squad.Count);
        for (int i = 0; i < 2; i++)
        {
            // The soldiers spread along x around the rally point: the first ends near (-1, 0, 4)
            // and the second near (0, 0, 4), within 0.6.
            Assert.True(Flat(squad[i].transform.position, new Vector3(-1 + i, 0, 4)) < 0.6f);
            Assert.False(squad[i].unit.ForceMoving);
        }

        // The creep has 150 HP, hits for 8, and is placed among the rallied soldiers.
        UnitCreep creep = Creep(new Vector3(1, 0, 3), 150, 8);
        Seconds(8);
        Assert.False(creep.gameObject.activeSelf);
        Assert.Equal(1, GameMainUI2.killNo);
        Assert.Contains(squad, s => s.unit.HPAttribute.HP < 66);   // the creep fought back

        UnitCreep next = Creep(new Vector3(1, 0, 3), 150, 8);     // the next creep comes to the same soldiers
        Seconds(8);
        Assert.False(next.gameObject.activeSelf);
        Assert.Equal(2, GameMainUI2.killNo);

        // The list is copied because the upgrade replaces the squad, and the old soldiers must be
        // checked as deactivated.
        List<UnitHeroAttack> recruits = new List<UnitHeroAttack>(squad);
        Assert.True(barracks.Upgrade());
        Assert.Equal(80, GameControl.GetResourceVal(0));    // 100 + 2 x 15 reward - 50
        Assert.Equal(2, barracks.spawnList.Count);
        Assert.All(barracks.spawnList, s => Assert.Equal(99f, s.unit.HPAttribute.fullHP, 3));
        Assert.All(recruits, s => Assert.False(s.gameObject.activeSelf));

        // Sold and built again from the pool, it keeps the technic's spawn time (2 s less 1 s).
        go.SetActive(false);
        go.SetActive(true);
        // Toggling the object off and on re-runs its start-up, which must not undo the technic's
        // shorter interval.
        Assert.Equal(1f, barracks.waves[0].spawnUnitInterval);
        NoErrors();
    }

    [Fact]
    public void Job25_ReinforcementsFightThenLeaveAfterTheirTime()
    {
        GameObject soldier = HeroPrefab(false, 60, 20);
        ReinForcePoint point = Wake<ReinForcePoint>("Reinforce", p =>
        {
            // The point stands at (5, 0, 5), and its wave's door and rally are both at the origin.
            p.transform.position = new Vector3(5, 0, 5);
            p.spawnTotalNumber = 2;
            p.waves = new UnitSpawnWave[] { Wave(soldier, 2, Vector3.zero, Vector3.zero) };
        });
        // The creep is 2 units from the point, so the reinforcements can reach it within the first
        // seconds.
        UnitCreep creep = Creep(new Vector3(7, 0, 5), 100, 5);

        Seconds(1);
        Assert.Equal(2, point.spawnList.Count);
        Assert.All(point.spawnList, s => Assert.True(s.gameObject.activeInHierarchy && Flat(s.transform.position, new Vector3(5, 0, 5)) < 4));

        Seconds(6);
        Assert.False(creep.gameObject.activeSelf);
        // Copied before the reinforcements leave, so the same units can be checked afterwards.
        List<UnitHeroAttack> squad = new List<UnitHeroAttack>(point.spawnList);
        Assert.True(point.gameObject.activeSelf);

        Seconds(9);     // unSpawnTime 15 s
        // 1 + 6 + 9 = 16 s has passed, which is beyond the 15 s after which the point and its
        // units go away.
        Assert.False(point.gameObject.activeSelf);
        Assert.All(squad, s => Assert.False(s.gameObject.activeSelf));
        NoErrors();
    }

    [Fact]
    public void Job26_HeroSpawnsDiesAndRespawnsWithFullHP()
    {
        PlayerData pd = LoadSave();
        pd.selectedHero = 0;
        GameObject avatar = Obj("HeroAvatar", Vector3.zero);
        // The avatar is laid out as HeroAvatar/Hero/Avt, HeroAvatar/Hero/Black,
        // HeroAvatar/Hero/Select and HeroAvatar/Slider.
        UISprite face = Obj("Avt", Vector3.zero, Obj("Hero", Vector3.zero, avatar)).AddComponent<UISprite>();
        UISprite fan = Obj("Black", Vector3.zero, avatar.transform.Find("Hero").gameObject).AddComponent<UISprite>();
        Obj("Select", Vector3.zero, avatar.transform.Find("Hero").gameObject);
        UISlider slider = Obj("Slider", Vector3.zero, avatar).AddComponent<UISlider>();
        ui.heroAvt = avatar;
        GameObject heroPrefab = HeroPrefab(true, 100, 0);
        Transform spawn = Obj("HeroSpawn", Vector3.zero).transform;
        Wake<PlayerHeroManager>("HeroManager", m =>
        {
            m.HeroList = new GameObject[] { heroPrefab };
            m.heroAvt = new string[] { "avatar0" };
            m.spawnPoint = spawn;
            // A dead hero comes back 3 s after dying.
            m.rebornTime = 3;
        });

        Host.RunFrames(3);
        UnitHero hero = (UnitHero)UnityEngine.Object.FindObjectOfType(typeof(UnitHero));
        // The face sprite takes the name listed for the selected hero, entry 0.
        Assert.Equal("avatar0", face.spriteName);
        Assert.Equal(1f, slider.sliderValue);

        // An aggressive 500 HP creep hitting for 40 faces a hero that deals 0 damage, so within 3
        // s the hero's 100 HP is gone.
        UnitCreep creep = Creep(new Vector3(1.5f, 0, 0), 500, 40, true);
        Seconds(3);
        Assert.True(hero.IsDead());
        Assert.False(hero.gameObject.activeSelf);
        Assert.Equal(1, GameMainUI2.dieUnitNo);
        Assert.Equal(0f, slider.sliderValue);
        // The HP slider is emptied and the dark overlay has started filling for the rebirth wait.
        Assert.True(fan.fillAmount > 0);

        creep.ApplyDamagePercentage(1f, null);      // a tower finishes the creep
        Seconds(3);
        Assert.True(hero.gameObject.activeSelf);    // the same hero, back from the pool
        Assert.False(hero.IsDead());
        Assert.Equal(100f, hero.HPAttribute.HP);
        Assert.Equal(1f, slider.sliderValue);
        NoErrors();
    }

    [Fact]
    public void Job27_TapSelectsHeroAndTapOnGroundMovesIt()
    {
        UnitHero hero = SpawnHero(HeroPrefab(true, 100, 10), Vector3.zero);
        Host.RunFrames(2);

        // Tapping the hero's own position selects it and records it as the last selected hero.
        Tap(hero.thisT.position);
        Assert.True(hero.Selecting);
        Assert.Same(hero, UnitHero.lastSelectedHero);

        Vector3 dest = new Vector3(3, 0, 2);
        // A ground tap while selected issues a move order, clears the selection and shows the
        // arrow marker.
        Tap(dest);
        Assert.False(hero.Selecting);
        Assert.True(hero.ForceMoving);
        Assert.True(ui.globalArrow.gameObject.activeSelf);

        Seconds(2);
        Assert.False(hero.ForceMoving);
        // Within 2 s the hero arrives within 1 unit of the tap on the ground plane and the forced
        // move ends.
        Assert.True(Flat(hero.thisT.position, dest) < 1f);

        // Ordered onto a far creep, the hero marches to melee reach short of it, under the arrow.
        Obj("UICamera", Vector3.zero).AddComponent<Camera>().gameObject.AddComponent<UICamera>();
        UnitCreep creep = Creep(new Vector3(-5, 0, 2), 100);
        Tap(hero.thisT.position);
        // The expected stop point is 2 units from the creep on the hero's side. With the hero near
        // (3, 0, 2) and the creep at (-5, 0, 2), that is about (-3, 0, 2).
        Vector3 march = creep.thisT.position + (hero.thisT.position - creep.thisT.position).normalized * 2;
        Tap(creep.thisT.position);
        Assert.True(hero.ForceMoving);
        Vector3 seen = Camera.main.WorldToScreenPoint(march);
        // The arrow's local position is measured from the screen centre, so the projected point is
        // shifted by half the screen before comparing, to within 5 units.
        seen = new Vector3(seen.x - Screen.width / 2f, seen.y - Screen.height / 2f, 0);
        Assert.True(Vector3.Distance(seen, ui.globalArrow.transform.localPosition) < 5, ui.globalArrow.transform.localPosition.ToString());
        NoErrors();
    }

    [Fact]
    public void Job28_MeleeHeroFindsChasesAndKillsCreep()
    {
        GameObject prefab = HeroPrefab(true, 100, 10);
        prefab.GetComponent<UnitHeroAttack>().animationAttacks = new[] { Clip("swing0", 0.3f), Clip("swing1", 0.3f) };
        // The animation body is the hero itself, so the Animation component polled below is on the
        // hero object.
        prefab.GetComponent<UnitHero>().animationBody = prefab;
        UnitHero hero = SpawnHero(prefab, Vector3.zero);
        UnitCreep creep = Creep(new Vector3(4, 0, 0), 100);

        HashSet<string> swung = new HashSet<string>();
        // Sampled every frame for 210 frames, recording which attack clip is playing.
        for (int f = 0; f < 210; f++)
        {
            Host.RunFrames(1);
            foreach (string clip in new[] { "swing0", "swing1" })
                if (hero.GetComponent<Animation>().IsPlaying(clip))
                    swung.Add(clip);
        }
        Assert.Equal(2, swung.Count);                   // either attack clip, the last one too
        Assert.True(hero.thisT.position.x > 1.5f);     // it walked up to the creep
        Assert.False(creep.gameObject.activeSelf);
        Assert.Equal(1, GameMainUI2.killNo);
        Assert.Equal(115, GameControl.GetResourceVal(0));
        NoErrors();
    }

    [Fact]
    public void Job28_RangedHeroShootsCreepFromWhereItStands()
    {
        GameObject prefab = HeroPrefab(true, 100, 30);
        // The move speed is slow, so any walking shows up as a small, measurable change in x.
        prefab.GetComponent<UnitHero>().moveSpeed = 0.15f;
        UnitHeroAttack bow = prefab.GetComponent<UnitHeroAttack>();
        bow.attackMethod = _AttackMethod.Projectile;
        bow.shootObject = Prefab("Bolt");
        bow.shootObject.AddComponent<ShootObject>();
        UnitHero hero = SpawnHero(prefab, Vector3.zero);
        UnitCreep creep = Creep(new Vector3(4, 0, 0), 100);

        Seconds(1.15f);
        // A 30-damage bolt takes 100 HP to 70, and the hero stays at the origin because the creep
        // at x = 4 is in range.
        Assert.Equal(70f, creep.HPAttribute.HP);    // the first bolt reached it
        Assert.Equal(Vector3.zero, hero.thisT.position);

        // A bolt that lands on a creep the hero no longer aims at stuns that creep.
        UnitCreep other = Creep(new Vector3(0, 0, -20), 100);
        hero.unitHeroAttack.stun = 1;
        hero.unitHeroAttack.HitTarget(other.thisT.position, other);
        hero.unitHeroAttack.stun = 0;
        Assert.True(other.IsStunned());
        Assert.False(creep.IsStunned());

        // Backed off past its range, the creep is walked up to before the next bolt.
        creep.thisT.position = new Vector3(6, 0, 0);
        Seconds(0.6f);
        float hp = creep.HPAttribute.HP;
        Seconds(2);
        Assert.Equal(hp, creep.HPAttribute.HP);
        Assert.True(hero.thisT.position.x > 0.2f);
        Seconds(6);
        Assert.False(creep.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Job28_SupportHeroBuffsAllyInRange()
    {
        GameObject support = HeroPrefab(false, 100, 0);
        UnitHeroAttack aura = support.GetComponent<UnitHeroAttack>();
        aura.type = _AttackHeroType.Support;
        aura.buff = new BuffStat();
        // The buff raises damage by half and regenerates HP. The ally is left at 50 of 100 HP so
        // the regeneration shows.
        aura.buff.damageBuff = 0.5f;
        aura.buff.regenHP = 10;
        SpawnHero(support, Vector3.zero);
        UnitHero ally = SpawnHero(HeroPrefab(false, 100, 10), new Vector3(2, 0, 0));
        ally.ApplyDamage(50, 0, null);

        Seconds(1);
        // 10 x 1.5 = 15 while the ally is in the aura.
        Assert.Equal(15f, ally.unitHeroAttack.damage, 3);
        Assert.True(ally.HPAttribute.HP > 55);

        ally.thisT.position = new Vector3(20, 0, 0);
        Seconds(0.5f);
        // Moved 20 units away, the ally loses the buff and is back to its base 10.
        Assert.Equal(10f, ally.unitHeroAttack.damage, 3);
        NoErrors();
    }

    [Fact]
    public void Job28_ArmourCutsDamageOfItsKindAndStunStopsTheCreep()
    {
        GameObject prefab = HeroPrefab(true, 100, 1);
        prefab.GetComponent<UnitHeroAttack>().stun = 3;
        // The 10 s cooldown means the hero strikes once in this test, and that one strike stuns.
        prefab.GetComponent<UnitHeroAttack>().cooldown = 10;
        UnitHero hero = SpawnHero(prefab, Vector3.zero);
        hero.armorType = 2;     // physical armour, level 2
        UnitCreep creep = Creep(new Vector3(1.5f, 0, 0), 100, 10, true);

        Seconds(2.5f);
        // The creep's first hit (physical) lands at 70%, then the hero's blow stuns it for 3 s.
        Assert.Equal(93f, hero.HPAttribute.HP, 3);
        Assert.True(creep.IsStunned());
        Seconds(1.5f);
        Assert.False(creep.IsStunned());
        // After the stun a second 7-damage hit takes the hero to 86.
        Assert.Equal(86f, hero.HPAttribute.HP, 3);
        NoErrors();
    }

    [Fact]
    public void Job29_LearnedSkillIsCastOnItsCooldown()
    {
        PlayerData pd = LoadSave();
        pd.hero["hero0"][0] = 2;    // learned to level 2: 35 damage around the hero
        UILabel notice = Notices();
        GameObject prefab = HeroPrefab(true, 100, 0);
        UnitHeroSkill skills = prefab.AddComponent<UnitHeroSkill>();
        skills.heroDataKey = "hero0";
        SkillItem quake = new SkillItem();
        quake.name = "Quake";
        quake.SkillFunc = "Damage3Meter";
        quake.heroAnim = Clip("quake", 1);
        quake.cooldown = 3;
        quake.magicAnimOffset = 0.2f;
        quake.applyEffectTime = 0.1f;
        skills.skills = new SkillItem[] { quake };
        SpawnHero(prefab, Vector3.zero);
        // The creep is 2.5 units away, inside the skill's 3 m reach.
        UnitCreep creep = Creep(new Vector3(2.5f, 0, 0), 200);

        Seconds(2.9f);
        Assert.Equal(200f, creep.HPAttribute.HP);
        Seconds(2.1f);
        // No damage by 2.9 s; by 5 s one cast has taken 35 from 200, and message 14 from the table
        // is shown.
        Assert.Equal(165f, creep.HPAttribute.HP);
        Assert.Equal("m14", notice.text);
        Seconds(1.8f);
        Assert.Equal(165f, creep.HPAttribute.HP);
        Seconds(2.2f);
        // The 3 s cooldown means nothing more by 6.8 s and a second cast by 9 s: 165 - 35 = 130.
        Assert.Equal(130f, creep.HPAttribute.HP);
        NoErrors();
    }

    [Fact]
    public void Job29_OverlappingShieldsWearOffAndTheRareKillIsRare()
    {
        PlayerData pd = LoadSave();
        pd.hero["hero0"][0] = 1;
        pd.hero["hero0"][1] = 1;    // a 3% instant kill
        Notices();
        GameObject prefab = HeroPrefab(true, 100, 0);
        UnitHeroSkill skills = prefab.AddComponent<UnitHeroSkill>();
        skills.heroDataKey = "hero0";
        skills.attachObjs = new GameObject[] { Obj("shieldUp", Vector3.zero, prefab) };
        // The shield skill works on this child of the hero, which is given a Renderer.
        skills.attachObjs[0].AddComponent<Renderer>();
        SkillItem shield = new SkillItem();
        shield.name = "Shield";
        shield.SkillFunc = "ShieldUp";
        shield.heroAnim = Clip("shield", 0.5f);
        shield.cooldown = 2;
        SkillItem kill = new SkillItem();
        kill.name = "Kill";
        kill.SkillFunc = "Kill3Meter";
        kill.heroAnim = Clip("kill", 1);
        skills.skills = new SkillItem[] { shield, kill };
        UnitHero hero = SpawnHero(prefab, Vector3.zero);
        UnitCreep creep = Creep(new Vector3(1.5f, 0, 0), 200);
        // A shield every 2.5 s, each for 5 s: at 9 s two are up, the first having taken back only its own.
        Seconds(9);
        // The armour value left at 9 s is the asserted 2 while two shields overlap.
        Assert.Equal(2, hero.armorType);
        Assert.True(creep.gameObject.activeSelf);   // no kill at 3% a try
        NoErrors();
    }

    /// <summary>The notice list and the message table the skills print from.</summary>
    static UILabel Notices()
    {
        // The notice label needs a TweenColor, and the notifier lists it and arranges it with a
        // UIGrid.
        UILabel label = Wake<UILabel>("Notice", l => l.gameObject.AddComponent<TweenColor>());
        Wake<NGUINotify>("Notify", n => { n.labels = new UILabel[] { label }; n.grid = n.gameObject.AddComponent<UIGrid>(); });
        ScreenSkillManager sm = Obj("ScreenSkills", Vector3.zero).AddComponent<ScreenSkillManager>();
        // The manager is kept disabled; it only supplies the message table.
        sm.enabled = false;
        sm.messageItems = new string[40];
        for (int i = 0; i < 40; i++)
            sm.messageItems[i] = "m" + i;
        return label;
    }

    [Fact]
    public void Job31_CreepSpecialAttackRuns()
    {
        UnitHero hero = SpawnHero(HeroPrefab(true, 200, 0), Vector3.zero);
        SpecialAttackItem smash = Special("smash");
        smash.damage = 40;
        smash.attackTimeOffsets = new float[] { 0.3f };
        smash.hitBack.chance = 1;
        // The hit-back is certain and lasts 0.5 s. The DOT does 5 every 0.5 s for 1 s.
        smash.hitBack.duration = 0.5f;
        smash.dotEffect.damage = 5;
        smash.dotEffect.duration = 1;
        smash.dotEffect.interval = 0.5f;
        UnitCreep creep = Creep(new Vector3(1.5f, 0, 0), 500, 1, true, go =>
        {
            UnitSpecialAttack sp = go.AddComponent<UnitSpecialAttack>();
            sp.catk = go.GetComponent<UnitCreepAttack>();
            sp.ATKs = new SpecialAttackItem[] { smash };
        });

        Seconds(0.5f);
        Assert.True(hero.InUnNormalState());        // knocked back, away from the creep
        // The hero starts at the origin with the creep at x = 1.5, so being knocked back moves it
        // to negative x.
        Assert.True(hero.thisT.position.x < -0.2f);
        Seconds(0.3f);
        Assert.True(creep.unitCreepAttack.specialAttacking);
        Assert.True(creep.GetComponent<Animation>().IsPlaying("smash"));
        // 200 - 40 = 160 from the special hit alone.
        Assert.Equal(160f, hero.HPAttribute.HP);    // the special hit, not the 1-damage blow
        Assert.Same(creep, hero.lastUnitAttackMe);
        Seconds(0.3f);
        // One 5-point DOT tick: 160 - 5 = 155.
        Assert.Equal(155f, hero.HPAttribute.HP);    // a tick of the DOT, no 1-damage blow
        NoErrors();
    }

    /// <summary>A creep's special attack as the inspector leaves it: sure to be picked, no effects or sounds.</summary>
    static SpecialAttackItem Special(string clip)
    {
        SpecialAttackItem item = new SpecialAttackItem();
        item.chance = 1;
        item.atkClip = Clip(clip, 1);
        item.attackTimeOffsets = new float[0];
        item.generateBloodFx = false;
        item.atkEffects = new GameObject[0];
        item.atkEffectPos = new Transform[0];
        // Two empty sound slots with no timings, so the attack has no sound to play.
        item.atkSfx = new AudioClip[2];
        item.atkSfxTime = new float[0];
        return item;
    }

    [Fact]
    public void Job31_TwoHandedCatchCancelledPutsBackWhoItHeld()
    {
        UnitHero near = SpawnHero(HeroPrefab(true, 200, 0), new Vector3(1.2f, 0, 0));
        // The held hero stands within the catch radius of the second hand, but it is already held
        // by a far creep.
        UnitHero held = SpawnHero(HeroPrefab(false, 200, 0), new Vector3(1.6f, 0, 0.4f));
        held.ApplyCatch(10, Creep(new Vector3(0, 0, -20), 100));    // in another creep's hand
        SpecialAttackItem grab = Special("grab");
        grab.catchFX.useCatch = true;
        grab.catchFX.catchTime = 0.2f;
        grab.catchFX.dropTime = 1;
        grab.catchFX.catchRadius = 1;
        // A chance of 0 means no movie camera is chosen for this attack.
        grab.movieCameraChance = 0;
        Wake<DynamicMovieCameraManager>("MovieCameras", m => { });
        Creep(Vector3.zero, 500, 1, true, go =>
        {
            grab.catchFX.hands = new[] { Obj("Hand0", new Vector3(0, 2, 0), go).transform, Obj("Hand1", new Vector3(0, 2, 1), go).transform };
            UnitSpecialAttack sp = go.AddComponent<UnitSpecialAttack>();
            sp.catk = go.GetComponent<UnitCreepAttack>();
            sp.ATKs = new SpecialAttackItem[] { grab };
        });

        Seconds(1);
        Assert.Null(near.thisT.parent);
        // The near hero ends up unparented and back at exactly its spawn point.
        Assert.Equal(new Vector3(1.2f, 0, 0), near.thisT.position);
        NoErrors();
    }

    [Fact]
    public void Job33_HPBarsAndHUDTextFollowDamage()
    {
        LoadSave();
        Notices();
        GameObject uiCam = Obj("UICamera", Vector3.zero);
        uiCam.AddComponent<Camera>();
        uiCam.AddComponent<UICamera>();
        // The bars are expected under UICamera/Center/UnitsBar, so that path is built by hand.
        Obj("UnitsBar", Vector3.zero, Obj("Center", Vector3.zero, uiCam));
        GameObject barPrefab = Prefab("HPBar");
        barPrefab.AddComponent<UIFillProgressBar>();
        Obj("bar", Vector3.zero, barPrefab).AddComponent<UISprite>();
        // The bar prefab has the UIFillProgressBar plus a "bar" sprite child and a "background"
        // child.
        Obj("background", Vector3.zero, barPrefab);
        GameObject hudPrefab = Obj("HUDTextPrefab", Vector3.zero);
        hudPrefab.AddComponent<HUDText>();
        hudPrefab.AddComponent<UIFollowTarget>();
        Wake<HUDRoot>("HUDRoot", h => { });
        Wake<LevelConfiger>("LevelConfig", l => l.hudTextPrefab = hudPrefab);

        GameObject prefab = HeroPrefab(true, 100, 10);
        prefab.AddComponent<UnitBar>().barPrefab = barPrefab;
        prefab.GetComponent<UnitHero>().hitEffect = Prefab("HitFx");
        UnitHeroSkill passive = prefab.AddComponent<UnitHeroSkill>();
        passive.heroDataKey = "hero0";
        passive.skills = new SkillItem[] { new SkillItem(), new SkillItem(), new SkillItem(), new SkillItem() };
        // Only the fourth skill slot is set, to the passive that weakens attackers.
        passive.skills[3].name = "PassiveDamageDown";
        UnitHero hero = SpawnHero(prefab, Vector3.zero);
        UnitBar heroBar = hero.GetComponent<UnitBar>();
        UnitCreep creep = Creep(new Vector3(1.5f, 0, 0), 1000, 10, true, go =>
        {
            go.AddComponent<UnitBar>().barPrefab = barPrefab;
            go.AddComponent<UnitHUDText>();
        });
        UnitBar creepBar = creep.GetComponent<UnitBar>();
        // At full HP the hero's bar is hidden.
        Assert.False(heroBar.barObj.activeSelf);

        Seconds(0.5f);
        Assert.Equal(90f, hero.HPAttribute.HP);
        Assert.True(heroBar.barObj.activeSelf);
        // One 10-damage hit leaves 90 of 100 HP, so the bar fill is 0.9.
        Assert.Equal(0.9f, heroBar.bar.fill, 3);
        Assert.NotNull(hero.transform.Find("HitFx(Clone)"));   // the hit reaction
        // The hero's passive lowers its attacker's damage and says so over the creep.
        HUDText creepHud = null;
        foreach (UIFollowTarget f in UnityEngine.Object.FindObjectsOfType(typeof(UIFollowTarget)))
        {
            if (f.target == creep.transform)
                creepHud = f.GetComponent<HUDText>();
        }
        HUDText.Entry said = creepHud.entries.Find(e => e.text == "m365%");
        Assert.NotNull(said);
        // The entry is checked by its green and blue channels, which must match red's.
        Assert.Equal(Color.red.g, said.color.g);
        Assert.Equal(Color.red.b, said.color.b);

        Seconds(1);
        // 90 - 80.5 = 9.5, so with the passive active the creep's next hit does 9.5 instead of 10.
        Assert.Equal(80.5f, hero.HPAttribute.HP, 3);
        Assert.True(creepBar.barObj.activeSelf);
        Assert.True(creepBar.bar.fill < 1f);

        creep.ApplyDamagePercentage(1f, null);
        // Killing the creep hides its bar straight away, with no frame run in between.
        Assert.False(creepBar.barObj.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Job33_EdgeArrowPointsAtCreepUntilItDies()
    {
        GameObject signs = Obj("AlertSign", Vector3.zero);
        UISprite arrow = Obj("Edge", Vector3.zero, signs).AddComponent<UISprite>();
        AttatchUIToEdge edge = arrow.gameObject.AddComponent<AttatchUIToEdge>();
        ui.alertSign = signs;
        GameObject zone = Obj("AlertZone", new Vector3(10, 0, 0));
        BoxCollider volume = zone.AddComponent<BoxCollider>();
        volume.isTrigger = true;
        volume.size = new Vector3(4, 2, 4);
        // A 4 x 2 x 4 trigger volume centred at x = 10 marks the alert zone.
        zone.AddComponent<AlertSignManager>();
        Host.RunFrames(1);

        UnitCreep creep = Creep(new Vector3(10, 0, 0), 50);
        Host.RunFrames(2);
        // A creep placed in the zone becomes the edge arrow's target within two frames, and the
        // arrow sprite is shown.
        Assert.Same(creep, edge.target);
        Assert.True(arrow.enabled);

        creep.ApplyDamagePercentage(1f, null);
        Host.RunFrames(1);
        Assert.Null(edge.target);
        // The creep's death clears the target and hides the arrow within one frame.
        Assert.False(arrow.enabled);
        NoErrors();
    }
}
