/*
 * Loads achievement records from a save file under the persistent data path into
 * ACHIEVEMENTS_MAIN, keyed by position. On first run that file is created from the bundled tasset.
 * Game code reports progress by ID or by name. Each change updates the in-memory item, edits the
 * matching record in the shared tsvio tree and writes the whole tree back to the file. GotReward
 * marks an earned item as claimed on disk and adds its reward to PlayerData. Awake must run before
 * any other member is used, because it sets _instance, tsvio, datapath and the dictionary.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Both totals stay 0 until UpdateTotalReward runs, and that happens only after an AddProgress
    /// call earns an item.
    /// </summary>
    private int _curRewardPoints;
	private int _maxRewardPoints;
	
	public TextAsset tasset;
	/// <summary>
	/// Keys run 0, 1, 2 ... in the order Awake enumerates the AchievementRecord children, and
	/// AchievementsUIManager reads this same dictionary instance.
	/// </summary>
	[HideInInspector]
	public Dictionary<int, AchievementItem> ACHIEVEMENTS_MAIN = new Dictionary<int, AchievementItem>();

    /// <summary>
    /// Set in Awake and used by other classes to reach the manager.
    /// </summary>
    public static AchievementManager _instance;

    /// <summary>
    /// Parsed tree kept for the whole session; each save edits it in place and then writes all of
    /// it to datapath.
    /// </summary>
    private Tsvio tsvio;
    private string datapath;
    private string saveAchievementItem = string.Empty;
    private TextAsset txt;
    private string tsv_txt;
    private GameObject AchievementClone;
    private static Dictionary<string, int> ku;

    public int CurrentRewardPoints
	{
		get{ return _curRewardPoints; }
	}
	
	public int MaxRewardPoints
	{
		get{ return _maxRewardPoints; }
	}

    void Awake()
    {
        _instance = this;
        tsvio = new Tsvio(Tsvio.Mode.Write);
        datapath = Application.persistentDataPath + "/Achievement.txt";

        // First run only: the bundled records are copied to the persistent file so that later
        // saves have a file to edit.
        if (!File.Exists(datapath))
        {
            tsvio.Parse(Encoding.UTF8.GetString(tasset.bytes));
            tsvio.SaveTo(datapath);
        }
        
        // The records are always read back from the file, so progress saved in earlier sessions
        // takes priority over tasset.
        tsv_txt = File.ReadAllText(datapath, Encoding.UTF8);
        tsvio.Parse(tsv_txt);

        TsvElement records = tsvio["AchievementRecord"];
        Dictionary<string, ElementList>.KeyCollection members
            = records.children.Keys;

        // member_n becomes the ID, but SaveAchievement addresses records as "Achievement" + ID, so
        // the two agree only when the children are named Achievement0, Achievement1, ... in
        // enumeration order.
        int member_n = 0;
        foreach (string m in members)
        {
            AchievementItem item = new AchievementItem();
            // Attribute values are joined with no separator, so a name split across several
            // attributes becomes one string.
            item.name = string.Join("", tsvio["AchievementRecord > "+m+" > name"].attr.array);
            item.description = string.Join("", tsvio["AchievementRecord > " + m + " > description"].attr.array);
            // The reward attribute holds two values: [0] selects the branch in GotReward, for
            // example "gem", and [1] is the amount.
            item.rewardicon = tsvio.GetAttributes<string>("AchievementRecord > " + m + " > reward")[0];
            item.reward = Convert.ToInt16(tsvio.GetAttributes<string>("AchievementRecord > " + m + " > reward")[1]);
            item.aUISpriteName = string.Join("", tsvio["AchievementRecord > " + m + " > aUISpriteName"].attr.array);
            // Only the exact text "1" counts as true; any other value, including "true", reads as
            // false.
            item.locked = tsvio.GetAttributes<string>("AchievementRecord > " + m + " > locked")[0].Equals("1")?true:false;
            item.gotReward = tsvio.GetAttributes<string>("AchievementRecord > " + m + " > gotReward")[0].Equals("1") ? true : false;
            // int.Parse throws on a non-numeric value, and that stops the loading of every later
            // record.
            item.currentProgress = int.Parse(tsvio.GetAttributes<string>("AchievementRecord > " + m + " > currentProgress")[0]);
            item.maxProgress = int.Parse(tsvio.GetAttributes<string>("AchievementRecord > " + m + " > maxProgress")[0]);
            ACHIEVEMENTS_MAIN.Add(member_n, item);
            member_n++;
        }
    }
	
	/// <summary>
	/// Overwrites the save file with the bundled records and replaces tsvio, but ACHIEVEMENTS_MAIN
	/// keeps the values loaded in Awake until Awake rebuilds it.
	/// </summary>
	internal void ResetAchievement()
	{
	    tsvio = new Tsvio(Tsvio.Mode.Write);
        datapath = Application.persistentDataPath + "/Achievement.txt";
        tsvio.Parse(Encoding.UTF8.GetString(tasset.bytes));
        tsvio.SaveTo(datapath);
	}

    /// <summary>
    /// Scans every item without stopping at a match, so with duplicate names the last one
    /// enumerated wins. It returns -1 when nothing matches, and GetAchievementByID turns that into
    /// null.
    /// </summary>
    private int GetAchievementByName(string achievementName)
    {
        int foundID = -1;
        try
        {
            foreach (KeyValuePair<int, AchievementItem> a in ACHIEVEMENTS_MAIN)
            {
                if (achievementName == a.Value.name)
                {
                    foundID = a.Key;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("achievement not found - return default value");
            Debug.LogWarning(ex);
        }
        if (foundID == -1) { Debug.LogWarning("achievement not found - return default value"); }
        return foundID;
    }
    /// <summary>
    /// Returns null for any ID not in the dictionary, including the -1 from GetAchievementByName.
    /// </summary>
    private AchievementItem GetAchievementByID(int _id)
    {
        try
        {
            if (ACHIEVEMENTS_MAIN.ContainsKey(_id))
            {
                return ACHIEVEMENTS_MAIN[_id];
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("achievement not found - return default value");
            Debug.LogWarning(ex);
            return null;
        }
    }
	
    internal void AddProgressToAchievementByID(int achievementID, int progressAmount)
    {
        AchievementItem currentItem = GetAchievementByID(achievementID);
        // An item with a null name is treated the same as a missing one.
        if (currentItem == null || currentItem.name == null) { Debug.LogWarning("achievemnet that doesn't exist: " + achievementID); return; }
        // When AddProgress returns true, the item is saved with locked cleared and the totals are
        // recounted. Otherwise progress is saved only for a still-locked item, so an unlocked item
        // that returns false is not written.
        if (currentItem.AddProgress(progressAmount))
        {
            Debug.LogWarning("achievement earned");
            SaveAchievement(currentItem, achievementID, "false");
            UpdateTotalReward();
        }
        else if (currentItem.locked)
        {
            Debug.LogWarning("achievement UPDATED");
            SaveAchievement(currentItem, achievementID);
        }
    }

    /// <summary>
    /// Same flow as AddProgressToAchievementByID once the name has been turned into an ID.
    /// </summary>
    internal void AddProgressToAchievementByName(string achievementName, int progressAmount)
    {
        int achievementID = GetAchievementByName(achievementName);
        AchievementItem currentItem = GetAchievementByID(achievementID);
        if (currentItem == null || currentItem.name == null) { Debug.LogWarning("achievemnet that doesn't exist: " + achievementName); return; }

        if (currentItem.AddProgress(progressAmount))
        {
            Debug.LogWarning("achievement earned");
            SaveAchievement(currentItem, achievementID, "false");
            UpdateTotalReward();
        }
        else if (currentItem.locked)
        {
            Debug.LogWarning("achievement UPDATED");
            SaveAchievement(currentItem, achievementID);
        }
    }

	/// <summary>
	/// Only unlocked items pay out. gotReward is written as "1" in the file before the reward is
	/// added, and the in-memory gotReward is not changed here. An icon outside the five cases still
	/// marks the record as claimed but adds nothing.
	/// </summary>
	internal void GotReward(string achievementName)
	{
		int achievementID = GetAchievementByName(achievementName);
        AchievementItem currentItem = GetAchievementByID(achievementID);
		if(currentItem != null && !currentItem.locked)
		{
			SaveAchievement(currentItem, achievementID, "true");
			switch(currentItem.rewardicon)
			{
            case "gem":
				PlayerData._intance.gems += currentItem.reward;
				PlayerData._intance.SavePlayerData();
				break;
            case "skillpoint":
				PlayerData._intance.remainSkillPoint += currentItem.reward;
				PlayerData._intance.SavePlayerData();
				break;
			case "skill3":
				// Item rewards go to skillItem, the counts PlayerData loads and saves.
				PlayerData._intance.skillItem["trap"] += currentItem.reward;
				PlayerData._intance.SavePlayerData();
				break;
			case "skill4":
				PlayerData._intance.skillItem["eleck"] += currentItem.reward;
				PlayerData._intance.SavePlayerData();
				break;
			case "skill5":
				PlayerData._intance.skillItem["storm"] += currentItem.reward;
				PlayerData._intance.SavePlayerData();
				break;
			}
        }
	}

    /// <summary>
    /// Unlike the AddProgress methods, this one does not check name for null and does not call
    /// UpdateTotalReward, so the totals are not recounted when an item is earned here.
    /// </summary>
    public void SetProgressToAchievementByID(int achievementID, int newProgress)
    {
        AchievementItem currentItem = GetAchievementByID(achievementID);
        if (currentItem == null)
        {
            Debug.LogWarning("Trying to add progress to an achievemnet that doesn't exist: " + achievementID);
            return;
        }
        if (currentItem.SetProgress(newProgress))
        {
            Debug.LogWarning("achievement earned");
            SaveAchievement(currentItem, achievementID, "false");
        }
        else if (currentItem.locked)
        {
            SaveAchievement(currentItem, achievementID);
        }
    }

    /// <summary>
    /// Writes only currentProgress, as a one-element attribute array, and then saves the whole
    /// tree.
    /// </summary>
    private void SaveAchievement(AchievementItem achievementitem, int achievementID)
    {
        TsvElement root = tsvio.rootElement;

        root["AchievementRecord > Achievement" + achievementID + " > currentProgress"].attr.array = new string[1] { achievementitem.currentProgress.ToString() };
        tsvio.SaveTo(datapath);
    }
    /// <summary>
    /// locked is a flag string. "false" also writes locked = 0 (earned), "true" writes gotReward =
    /// 1 (claimed), and any other value saves progress only. Example: earning ID 3 sets
    /// Achievement3 &gt; locked to 0.
    /// </summary>
    private void SaveAchievement(AchievementItem achievementitem,int achievementID,string locked)
    {
        TsvElement root = tsvio.rootElement;

        root["AchievementRecord > Achievement" + achievementID + " > currentProgress"].attr.array = new string[1] { achievementitem.currentProgress.ToString() };
        if (locked.Equals("false"))
        {
            root["AchievementRecord > Achievement" + achievementID + " > locked"].attr.array = new string[1] { "0" };
        }
        else if (locked.Equals("true"))
        {
            root["AchievementRecord > Achievement" + achievementID + " > gotReward"].attr.array = new string[1] { "1" };
        }
        tsvio.SaveTo(datapath);
    }

    /// <summary>
    /// Counts unlocked (earned) items as current points and every item as the maximum; the reward
    /// amounts are ignored.
    /// </summary>
    private void UpdateTotalReward()
    {
        // Example: five items with two unlocked give 2 current and 5 max.
        _curRewardPoints = 0;
        _maxRewardPoints = 0;
        foreach (KeyValuePair<int, AchievementItem> a in ACHIEVEMENTS_MAIN)
        {
            if (!a.Value.locked)
            {
                _curRewardPoints++;
            }
            _maxRewardPoints++;
        }
    }
}
