/*
 * Tests the save, the achievement table, the encyclopedia screens and the string table, each in a
 * new world from NewWorld. Components are made with Wake, their fields set as a scene would set
 * them, and tables come from Resources text assets; one frame runs so their start-up code reads
 * them. Reload destroys the PlayerData object and loads again, so every value read afterwards
 * comes from the file. Non-public methods are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestSupport;

/// <summary>
/// Save data jobs (2 save, 12 achievements, 13 encyclopedia, 14 string table): the components set
/// up with the inspector fields a scene gives them, the shipped Resources tables, frames run.
/// </summary>
public class SaveDataTests
{
    /// <summary>
    /// The new world's directory, where save.dat, Achievement.txt and Baike.txt are expected once
    /// the components have started.
    /// </summary>
    string dir;

    public SaveDataTests()
    {
        dir = TestSupport.NewWorld();
    }

    // ---- scene building ----

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        // The object is made a child of parent, and its new component of type T is returned.
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    static PlayerData Reload(PlayerData old)
    {
        // Destroying at once means no old PlayerData object remains when LoadSave runs, so the
        // returned object reads the saved file.
        UnityEngine.Object.DestroyImmediate(old.gameObject);
        return LoadSave();
    }

    static AchievementManager Achievements()
    {
        AchievementManager am = Wake<AchievementManager>("AchievementManager",
            a => a.tasset = TestSupport.ResourceText("AchievementTable"));
        // One frame lets the manager start and read its table into ACHIEVEMENTS_MAIN.
        Host.RunFrames(1);
        return am;
    }

    /// <summary>AchievementManager's progress and reset entry points are internal (no caller in the tree).</summary>
    static void Internal(object target, string method, params object[] args)
    {
        // Looks up a non-public instance method by name and invokes it with the given arguments.
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    static void AddProgress(AchievementManager am, int id, int amount)
    {
        Internal(am, "AddProgressToAchievementByID", id, amount);
    }

    static string SavedText(string file)
    {
        return File.ReadAllText(file);
    }

    // ---- job 2: save load and save ----

    [Fact]
    public void Job02_FirstRunCopiesTemplateAndSavedValuesReadBack()
    {
        PlayerData pd = LoadSave();
        string file = Path.Combine(dir, "save.dat");
        Assert.True(File.Exists(file));
        Assert.DoesNotContain("PlayerUserData", SavedText(file));   // written encrypted, as every save
        Assert.Equal(0, (int)pd.gems);
        Assert.Equal(1, (int)pd.currentLevel);
        Assert.Equal(-1, (int)pd.selectedHero);
        Assert.Equal("HPsdggrw", (string)pd.device);
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Array.ConvertAll(pd.unlockedHero, h => (int)h));
        // The keys are checked in order, as the template lists them.
        Assert.Equal(new[] { "trap", "eleck", "storm" }, new List<string>(pd.skillItem.Keys));
        Assert.Equal(new[] { "hero0", "hero1", "hero2", "hero3", "hero4" }, new List<string>(pd.hero.Keys));
        Assert.Equal(new[] { "jianta", "pao", "mofata", "bingying" }, new List<string>(pd.technic.Keys));
        // The template holds 15 levels, each with 4 star entries.
        Assert.Equal(15, pd.levelStar.Count);
        Assert.Equal(4, pd.levelStar["Level15"].Length);
        Assert.Equal(new[] { 0, 0, 0, 0 }, pd.Guide);
        Assert.Empty(pd.secretLevel);
        Assert.False(PlayerData.illegalSave);

        pd.gems = 123;
        pd.remainStars = 7;
        pd.lastLevel = 4;
        pd.remainSkillPoint = 45;
        pd.selectedHero = 2;
        pd.currentLevel = 5;
        pd.loginName = "someone";
        pd.unlockedHero[2] = 1;
        pd.skillItem["storm"] = 9;
        pd.hero["hero2"][3] = 4;
        pd.technic["pao"].level = 2;
        pd.levelStar["Level3"][1] = 2;
        pd.levelStar["Level4"][3] = 6;
        pd.EAGNumber[14] = 8;
        pd.Guide[2] = 1;
        // SavePlayerData returns true on success, and the file is still unreadable as plain text
        // afterwards.
        Assert.True(pd.SavePlayerData());
        Assert.DoesNotContain("PlayerUserData", SavedText(file));

        pd = Reload(pd);
        Assert.Equal(123, (int)pd.gems);
        Assert.Equal(7, (int)pd.remainStars);
        Assert.Equal(4, (int)pd.lastLevel);
        Assert.Equal(45, (int)pd.remainSkillPoint);
        Assert.Equal(2, (int)pd.selectedHero);
        Assert.Equal(5, (int)pd.currentLevel);
        Assert.Equal("someone", (string)pd.loginName);
        Assert.Equal(new[] { 1, 0, 1, 0, 0 }, Array.ConvertAll(pd.unlockedHero, h => (int)h));
        Assert.Equal(9, (int)pd.skillItem["storm"]);
        // A value left unchanged keeps the template's 3 after the reload.
        Assert.Equal(3, (int)pd.skillItem["trap"]);
        Assert.Equal(4, (int)pd.hero["hero2"][3]);
        Assert.Equal(2, (int)pd.technic["pao"].level);
        // The technic cost array is reloaded along with the changed level.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Array.ConvertAll(pd.technic["pao"].cost, c => (int)c));
        Assert.Equal(2, (int)pd.levelStar["Level3"][1]);
        Assert.Equal(6, (int)pd.levelStar["Level4"][3]);
        Assert.Equal(8, (int)pd.EAGNumber[14]);
        Assert.Equal(new[] { 0, 0, 1, 0 }, pd.Guide);
        // The first save claims the unclaimed template for this device.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)pd.device);
        Assert.False(PlayerData.illegalSave);
    }

    [Fact]
    public void Job02_SaveStampedByAnotherDeviceIsIllegal()
    {
        // The device the save is stamped with is set before the first load.
        Host.SetDevice("device-A", "ModelA");
        PlayerData pd = LoadSave();
        pd.gems = 50;
        pd.SavePlayerData();
        pd = Reload(pd);
        Assert.False(PlayerData.illegalSave);

        // The same file on another device.
        Host.SetDevice("device-B", "ModelB");
        pd = Reload(pd);
        // The file's stamp differs from this device, so the load is flagged illegal, yet its
        // values still load.
        Assert.True(PlayerData.illegalSave);
        Assert.Equal("device-A", (string)pd.device);
        Assert.Equal(50, (int)pd.gems);

        // Saving there keeps the other device's stamp, so the next load is illegal again.
        pd.gems = 0;
        pd.SavePlayerData();
        pd = Reload(pd);
        Assert.True(PlayerData.illegalSave);
        Assert.Equal(0, (int)pd.gems);
    }

    // ---- job 12: achievements ----

    [Fact]
    public void Job12_ProgressEarnsRewardsPaidIntoSaveAndTableKeepsThem()
    {
        PlayerData pd = LoadSave();
        AchievementManager am = Achievements();
        // Starting the manager writes the table file into the world directory.
        Assert.True(File.Exists(Path.Combine(dir, "Achievement.txt")));
        Dictionary<int, AchievementItem> items = am.ACHIEVEMENTS_MAIN;
        Assert.Equal(10, items.Count);
        Assert.Equal("Achievement 1", items[0].name);
        Assert.Equal("Placeholder goal 1", items[0].description);
        Assert.Equal("gem", items[0].rewardicon);
        Assert.Equal(10, items[0].reward);
        Assert.Equal("achievement0", items[0].aUISpriteName);
        Assert.True(items[0].locked);
        // Achievement 1 starts locked and needs 1 progress.
        Assert.Equal(1, items[0].maxProgress);

        // A locked achievement pays nothing.
        am.gameObject.SendMessage("GotReward", "Achievement 1");
        Assert.Equal(0, (int)pd.gems);

        // Ids 0..4: gem 10, skillpoint 5, skill3 2 (trap), skill4 2 (eleck), skill5 2 (storm).
        AddProgress(am, 2, 4);
        Assert.True(items[2].locked);
        Assert.Equal(4, items[2].currentProgress);
        for (int id = 0; id < 5; id++)
        {
            // Adding maxProgress unlocks each of ids 0 to 4, and its reward is then claimed by
            // name.
            AddProgress(am, id, items[id].maxProgress);
            Assert.False(items[id].locked);
            am.gameObject.SendMessage("GotReward", items[id].name);
        }
        // Two progress points on item 7 leave it locked, as checked after the reload.
        AddProgress(am, 7, 2);
        // By name and set progress save as by id: earned items unlocked, progress kept.
        Internal(am, "AddProgressToAchievementByName", "Achievement 6", 50);
        Assert.Equal(6, am.CurrentRewardPoints);    // the earned ones of 10
        Internal(am, "AddProgressToAchievementByName", "Achievement 9", 4);
        am.SetProgressToAchievementByID(6, 100);
        am.SetProgressToAchievementByID(9, 7);
        // Each skill item had 3 from the template and gains 2, giving 5; gems 10 and skill points
        // 5 come straight from the rewards.
        Assert.Equal(10, (int)pd.gems);
        Assert.Equal(5, (int)pd.remainSkillPoint);
        Assert.Equal(5, (int)pd.skillItem["trap"]);
        Assert.Equal(5, (int)pd.skillItem["eleck"]);
        Assert.Equal(5, (int)pd.skillItem["storm"]);

        pd = Reload(pd);
        Assert.Equal(10, (int)pd.gems);
        Assert.Equal(5, (int)pd.remainSkillPoint);
        Assert.Equal(5, (int)pd.skillItem["trap"]);
        Assert.Equal(5, (int)pd.skillItem["storm"]);

        UnityEngine.Object.DestroyImmediate(am.gameObject);
        // A new manager reads the table file back, so unlocked, claimed and progress states are
        // restored from disk.
        am = Achievements();
        items = am.ACHIEVEMENTS_MAIN;
        Assert.False(items[2].locked);
        Assert.True(items[2].gotReward);
        Assert.Equal(5, items[2].currentProgress);
        Assert.Equal(2, items[7].currentProgress);
        Assert.True(items[7].locked);
        Assert.False(items[7].gotReward);
        Assert.False(items[5].locked);
        Assert.False(items[6].locked);
        Assert.Equal(4, items[8].currentProgress);
        Assert.Equal(7, items[9].currentProgress);

        // Reset rewrites the table file from the template; the next manager reads it fresh.
        Internal(am, "ResetAchievement");
        UnityEngine.Object.DestroyImmediate(am.gameObject);
        items = Achievements().ACHIEVEMENTS_MAIN;
        Assert.True(items[2].locked);
        Assert.False(items[2].gotReward);
        Assert.Equal(0, items[2].currentProgress);
    }

    [Fact]
    public void Job12_ScreenListsEveryAchievementWithItsProgress()
    {
        LoadSave();
        AchievementManager am = Achievements();
        // Item 3 at 4 of 10 shows as "4/10" in its row below.
        AddProgress(am, 3, 4);
        AddProgress(am, 0, 1);
        am.gameObject.SendMessage("GotReward", "Achievement 1");
        // The screen's scene reads the table file afresh.
        UnityEngine.Object.DestroyImmediate(am.gameObject);
        am = Achievements();

        // The prefab sits under an inactive holder, so its row does not wake on its own.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        GameObject prefab = new GameObject("Achievement");
        prefab.transform.parent = holder.transform;
        Achievement row = Child<Achievement>(prefab, "Row");
        row.nameLabel = Child<UILabel>(prefab, "Name");
        row.descriptionLabel = Child<UILabel>(prefab, "Description");
        row.progressLabel = Child<UILabel>(prefab, "Progress");
        row.rewardLabel = Child<UILabel>(prefab, "Reward");
        row.iconSprite = Child<UISprite>(prefab, "Icon");
        row.rewardSprite = Child<UISprite>(prefab, "RewardIcon");
        row.lockSprite = Child<UISprite>(prefab, "Lock");
        row.claimedSprite = Child<UISprite>(prefab, "Claimed");
        Host.RegisterPrefab("Achievement", prefab);

        // Built as screen, then Camera, then Anchor, then DragPanel; the manager's rows are cloned
        // into DragPanel.
        GameObject screen = new GameObject("AchievementsUI");
        GameObject panel = new GameObject("DragPanel");
        panel.transform.parent = new GameObject("Anchor").transform;
        panel.transform.parent.parent = new GameObject("Camera").transform;
        panel.transform.parent.parent.parent = screen.transform;
        screen.AddComponent<AchievementsUIManager>();
        Host.RunFrames(1);

        // One cloned row per achievement, in key order.
        Assert.Equal(10, panel.transform.childCount);
        for (int key = 0; key < 10; key++)
        {
            Transform clone = panel.transform.GetChild(key);
            Achievement a = clone.GetComponentInChildren<Achievement>();
            AchievementItem item = am.ACHIEVEMENTS_MAIN[key];
            Assert.Same(item, a.achievementitem);
            Assert.Equal("Achievement " + (key + 1), a.nameLabel.text);
            Assert.Equal(item.currentProgress + "/" + item.maxProgress, a.progressLabel.text);
            Assert.Equal(item.rewardicon, a.rewardSprite.spriteName);
            Assert.Equal(item.description, a.descriptionLabel.text);
            // Achievement 1 is earned and claimed, the others locked.
            Assert.Equal(key != 0, a.lockSprite.enabled);
            Assert.Equal(key == 0, a.claimedSprite.enabled);
            // The labels are the clone's own, not the prefab's.
            Assert.Same(clone, a.nameLabel.transform.parent);
        }
        Assert.Equal("4/10", panel.transform.GetChild(3).GetComponentInChildren<Achievement>().progressLabel.text);
        // The fourth row's local position inside the panel.
        Assert.Equal(new Vector3(180, -155, -1), panel.transform.GetChild(3).localPosition);
        // The prefab's own label is never written.
        Assert.Equal("", row.nameLabel.text);
    }

    // ---- job 13: encyclopedia ----

    BaiKeManager baike;

    /// <summary>The encyclopedia screen: two panels each holding its cursor, the detail labels, the "BaikeItem" prefab.</summary>
    void BuildBaike()
    {
        // Kept inactive like the achievement prefab; the Icon and Lock sprites are its first and
        // second UISprite.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        GameObject prefab = new GameObject("BaikeItem");
        prefab.transform.parent = holder.transform;
        prefab.AddComponent<BaikeItemInformation>();
        Child<UISprite>(prefab, "Icon");
        Child<UISprite>(prefab, "Lock");
        Host.RegisterPrefab("BaikeItem", prefab);

        baike = Wake<BaiKeManager>("BaiKe", b =>
        {
            GameObject ui = b.gameObject;
            b.tAsset = TestSupport.ResourceText("BaikeTable");
            b.enemyPanel = Child<UIPanel>(ui, "EnemyPanel");
            b.friendPanel = Child<UIPanel>(ui, "FriendPanel");
            b.enemycursor = new GameObject("Cursor").transform;
            b.enemycursor.parent = b.enemyPanel.transform;
            b.friendcursor = new GameObject("Cursor").transform;
            b.friendcursor.parent = b.friendPanel.transform;
            b.name = Child<UILabel>(ui, "Name");
            b.bSprite = Child<UISprite>(ui, "Big");
            b.bSprite2 = Child<UISprite>(ui, "Big2");
            b.introduction = Child<UILabel>(ui, "Intro");
            b.HP = Child<UILabel>(ui, "HP");
            b.attackSprite = Child<UISprite>(ui, "AttackIcon");
            b.attack = Child<UILabel>(ui, "Attack");
            b.armorSprite = Child<UISprite>(ui, "ArmorIcon");
            b.armor = Child<UILabel>(ui, "Armor");
            b.moveSpeed = Child<UILabel>(ui, "Speed");
        });
        Host.RunFrames(1);
    }

    /// <summary>
    /// Searches the panel's entries for the one whose item has this id, or returns null if none
    /// matches.
    /// </summary>
    GameObject Entry(UIPanel panel, int id)
    {
        foreach (BaikeItemInformation info in panel.GetComponentsInChildren<BaikeItemInformation>())
        {
            if (info.baikeitem.id == id)
            {
                return info.gameObject;
            }
        }
        return null;
    }

    static bool LockShown(GameObject entry)
    {
        // The entry's root has no sprite, so index 1 is its "Lock" child.
        return entry.GetComponentsInChildren<UISprite>()[1].enabled;
    }

    [Fact]
    public void Job13_ClickFillsDetailsAndLockedEntriesShowNothing()
    {
        BuildBaike();
        Assert.True(File.Exists(Path.Combine(dir, "Baike.txt")));
        // 40 enemy entries are built, and the first enemy's details are shown before any click.
        Assert.Equal(40, baike.enemyPanel.transform.childCount);
        Assert.Equal("enemy1", baike.name.text);

        GameObject second = Entry(baike.enemyPanel, 2);
        Assert.Equal("enemy2_s", second.GetComponentsInChildren<UISprite>()[0].spriteName);
        Assert.False(LockShown(second));
        second.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal("enemy2", baike.name.text);
        Assert.Equal("enemy2_b", baike.bSprite.spriteName);
        Assert.Equal("Placeholder text for enemy2.", baike.introduction.text);
        Assert.Equal("120", baike.HP.text);
        Assert.Equal("dao01", baike.attackSprite.spriteName);
        Assert.Equal("7", baike.attack.text);
        Assert.Equal("Baike_wuliarmor", baike.armorSprite.spriteName);
        Assert.Equal("Armour 2", baike.armor.text);
        Assert.Equal("2", baike.moveSpeed.text);
        // Clicking an entry also moves the enemy cursor to it.
        Assert.Equal(new Vector3(-150, 0, -10), baike.enemycursor.localPosition);

        GameObject locked = Entry(baike.enemyPanel, 5);
        Assert.True(LockShown(locked));
        // Clicking a locked entry leaves the details as they were.
        locked.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal("enemy2", baike.name.text);
        Assert.Equal("120", baike.HP.text);

        baike.gameObject.SendMessage("ShowFriendPanel");
        Assert.False(baike.enemyPanel.gameObject.activeSelf);
        // The friend panel has 36 entries and shows its first ally in the second big sprite.
        Assert.Equal(36, baike.friendPanel.transform.childCount);
        Assert.True(baike.bSprite2.enabled);
        Assert.Equal("ally1", baike.name.text);
        Assert.Equal("ally1_b", baike.bSprite2.spriteName);
        baike.gameObject.SendMessage("ShowEnemyPanel");
        Assert.Equal(40, baike.enemyPanel.transform.childCount);
        Assert.Equal("enemy1", baike.name.text);
    }

    [Fact]
    public void Job13_UnlockBaikeSurvivesReload()
    {
        BaikeLockManager locks = Wake<BaikeLockManager>("BaikeLock", l => l.tAsset = TestSupport.ResourceText("BaikeTable"));
        Host.RunFrames(1);
        // Reflection reaches the non-public ReturnEnemyid, which finds an entry by name and
        // returns null for an unknown name.
        Func<string, BaiKeItem> find = n => (BaiKeItem)typeof(BaikeLockManager)
            .GetMethod("ReturnEnemyid", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(locks, new object[] { n });
        BaiKeItem five = find("enemy5");
        Assert.Equal(5, five.id);
        Assert.True(five.locked);
        Assert.Equal("Placeholder hint for enemy5.", five.remind1);
        Assert.Null(five.remind2);
        Assert.Null(find("nobody"));
        // Unlocking is stored, so a BaiKeManager built afterwards reads enemy 5 as unlocked while
        // enemy 6 stays locked.
        locks.gameObject.SendMessage("UnlockBaike", 5);

        BuildBaike();
        GameObject entry = Entry(baike.enemyPanel, 5);
        Assert.False(LockShown(entry));
        entry.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Assert.Equal("enemy5", baike.name.text);
        Assert.True(LockShown(Entry(baike.enemyPanel, 6)));
    }

    // ---- job 14: string table ----

    [Fact]
    public void Job14_GetStringReadsTheSystemLanguageColumn()
    {
        string expected = "[ja] Start";
        Host.SetSystemLanguage(SystemLanguage.Japanese);
        // The class reads the language and the table once; as on a fresh start of the game.
        StringTableManager.mLanguage = Application.systemLanguage;
        // Clearing the cached table makes the next GetString read it again in the new language.
        StringTableManager.mForm = null;
        Assert.Equal(expected, StringTableManager.GetString("start"));
        Assert.Equal(expected.Replace("Start", "Quit"), StringTableManager.GetString("quit"));
        // A key not in the table returns null.
        Assert.Null(StringTableManager.GetString("missing"));
    }
}
