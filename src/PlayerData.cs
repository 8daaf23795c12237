/*
 * Loads and saves the player's progress as an encrypted tree text file under the app's persistent
 * data folder. Awake publishes the instance in the static _intance. Start builds the cipher and
 * parser, seeds the file from the bundled tasset on first run, then decrypts, parses and copies
 * each value into obscured fields and dictionaries. SavePlayerData writes those fields back into
 * the same parsed tree, then reserializes, encrypts and overwrites the file, so Start must have
 * run first.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerData : MonoBehaviour
{
	public TextAsset tasset;
	public const string base64EncodedPublicKey = "YOUR_BASE64_ENCODED_PUBLIC_KEY";

	public ObscuredString loginName;
	[HideInInspector] public ObscuredInt totalHighScore;
	[HideInInspector] public ObscuredInt levelHighScore;

	[HideInInspector] public ObscuredString ipAddress;
	[HideInInspector] public ObscuredString device;
	
	[HideInInspector] public ObscuredInt gems, remainStars, lastLevel, remainSkillPoint, selectedHero;
	[HideInInspector] public ObscuredInt currentLevel = 1;
	[HideInInspector] public Dictionary<string, bool> secretLevel, tower;
	[HideInInspector] public ObscuredInt[] unlockedHero;
	[HideInInspector] public Dictionary<string, ObscuredInt> skillItem;
	[HideInInspector] public Dictionary<string, int> goodItem;
	[HideInInspector] public Dictionary<string, ObscuredInt[] > hero;
	[HideInInspector] public Dictionary<string, TechnicAttr> technic;
	[HideInInspector] public Dictionary<string, ObscuredInt[]> levelStar;
	[HideInInspector] public ObscuredInt[] EAGNumber;
	public int[] Guide;
	/// <summary>
	/// Set in Awake; other code reaches the loaded save through this static, as GetBonusGem does.
	/// </summary>
	public static PlayerData _intance;
	Tsvio tsvio;
	string datapath;
	TextAsset txt;
	string tsv_txt;

	public string commondata;
	public string fpath;
	AES aes_;

	/// <summary>
	/// Reset to false in Awake and set true in Start when the save's device field names another
	/// device.
	/// </summary>
	public static bool illegalSave = false;
	void Awake()
	{	
		_intance = this;
		illegalSave = false;
	}

	void Start()
	{
		// The same commondata string is passed as both constructor arguments, so it must be set
		// before Start runs; Decrypt and Encrypt below share this one instance.
		aes_ = new AES(commondata, commondata);
		tsvio = new Tsvio(Tsvio.Mode.TSVIO_TSV);
		datapath = Application.persistentDataPath+"/"+fpath;

		// On first run the bundled template is written to the save path, encrypted as every save
		// is, so the read below always finds a file it can decrypt.
		if(!File.Exists(datapath))
		{
			tsvio.Parse(Encoding.UTF8.GetString(tasset.bytes));
			File.WriteAllText(datapath, aes_.Encrypt(tsvio.TreeToString(tsvio.rootElement, 0)), Encoding.UTF8);
		}

		// After decryption the text is parsed into tsvio.rootElement, which SavePlayerData later
		// edits and reserializes instead of building a new tree.
		tsv_txt = File.ReadAllText(datapath, Encoding.UTF8);
		tsv_txt = aes_.Decrypt(tsv_txt);
		tsvio.Parse(tsv_txt);

		// Each GetAttributes call returns the values at a path as strings; single-value fields
		// take element 0, and numeric ones go through int.Parse, which throws on non-numeric text
		// and stops the rest of Start.
		loginName = tsvio.GetAttributes<string>("PlayerUserData > LoginData > loginName")[0];
		totalHighScore = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > LoginData > totalHighScore")[0]);
		levelHighScore = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > LoginData > levelHighScore")[0]);
		ipAddress = tsvio.GetAttributes<string>("PlayerUserData > LoginData > IP")[0];
		device = tsvio.GetAttributes<string>("PlayerUserData > LoginData > device")[0];
		// An empty device means the save was never bound; a match with this device, or with the
		// fixed literal, is also accepted. Anything else marks the save illegal and switches the
		// DA_AdMob flags.
		if(device != string.Empty && device != SystemInfo.deviceUniqueIdentifier && device != "HPsdggrw")
		{
			illegalSave = true;
			DA_AdMob.WaitCheck = false;
			DA_AdMob.ActiveAdMob = true;
		}

		gems = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > Gems")[0]);
		remainStars = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > RemainStars")[0]);
		lastLevel = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > LastLevel")[0]);
		remainSkillPoint = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > RemainSkillPoint")[0]);
		selectedHero = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > SelectedHero")[0]);

		currentLevel = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > UnlockedLevel > CurrentLevel")[0]);

		// The section's child keys decide which entries exist, so a level absent from the file is
		// also absent from secretLevel.
		var sec = tsvio.rootElement["PlayerUserData > UnlockedLevel > SecretLevel"];
		var cs = sec.children.Keys;
		secretLevel = new Dictionary<string, bool>(cs.Count);
		foreach(string element in cs)
		{	
			// Only the exact text "1" reads as true; any other value reads as false.
			bool b = tsvio.GetAttributes<string>("PlayerUserData > UnlockedLevel > SecretLevel >"+element)[0].Equals("1");
			secretLevel.Add(element, b);
		}

		sec = tsvio.rootElement["PlayerUserData > Tower"];
		cs = sec.children.Keys;
		tower = new Dictionary<string, bool>(cs.Count);
		foreach(string element in cs)
		{	
			bool b = tsvio.GetAttributes<string>("PlayerUserData > Tower >"+element)[0].Equals("1");
			tower.Add(element, b);
		}

		string[] heroHave = tsvio.GetAttributes<string>("PlayerUserData > Shop > UnlockedHero");
			unlockedHero = new ObscuredInt[heroHave.Length];
			for(int k=0; k<heroHave.Length; k++)
				unlockedHero[k] = int.Parse(heroHave[k]);

		sec = tsvio.rootElement["PlayerUserData > Shop > SkillItem"];
		cs = sec.children.Keys;
		skillItem = new Dictionary<string, ObscuredInt>(cs.Count);
		foreach(string element in cs)
		{	
			ObscuredInt num = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > Shop > SkillItem >"+element)[0]);
			skillItem.Add(element, num);
		}

		sec = tsvio.rootElement["PlayerUserData > Hero"];
		cs = sec.children.Keys;

		hero = new Dictionary<string, ObscuredInt[] >(cs.Count);
		foreach(string element in cs)
		{	
			string[] ary = tsvio.GetAttributes<string>("PlayerUserData > Hero > "+element);
			ObscuredInt[] levels = new ObscuredInt[ary.Length];
			for(int j=0; j<ary.Length; j++)
				levels[j] = int.Parse(ary[j]);
			hero.Add(element, levels);
		}

		sec = tsvio.rootElement["PlayerUserData > Technic"];
		cs = sec.children.Keys;
		
		technic = new Dictionary<string, TechnicAttr>(cs.Count);
		foreach(string element in cs)
		{	
			// Level takes the first stored value, while cost keeps every value in order.
			TechnicAttr t = new TechnicAttr();
			t.level = int.Parse(tsvio.GetAttributes<string>("PlayerUserData > Technic > "+element+" > level")[0]);
			string[] costTexts = tsvio.GetAttributes<string>("PlayerUserData > Technic > "+element+" > cost");

			ObscuredInt[] costs = new ObscuredInt[costTexts.Length];
			for(int i=0; i<costTexts.Length; i++)
				costs[i] = int.Parse(costTexts[i]);

			t.cost = costs;
			technic.Add(element, t);
		}

		sec = tsvio.rootElement["PlayerUserData > LevelStar"];
		cs = sec.children.Keys;

		levelStar = new Dictionary<string, ObscuredInt[]>(cs.Count);
		foreach(string element in cs)
		{	
			string[] ary = tsvio.GetAttributes<string>("PlayerUserData > LevelStar > "+element);
			ObscuredInt[] stars = new ObscuredInt[ary.Length];
			for(int j=0; j<ary.Length; j++)
				stars[j] = int.Parse(ary[j]);
			levelStar.Add(element, stars);
		}

		string[] eag_nums = tsvio.GetAttributes<string>("PlayerUserData > EAGNumber");
			EAGNumber = new ObscuredInt[eag_nums.Length];
			for(int k=0; k<eag_nums.Length; k++)
				EAGNumber[k] = int.Parse(eag_nums[k]);

		var ids = new List<int>();
		foreach(string s in tsvio.GetAttributes<string>("PlayerUserData > Guide"))
		{
			ids.Add(int.Parse(s));
		}
		Guide = ids.ToArray();
	}

	/// <summary>
	/// Returns true once the encrypted text is written and false if opening or writing the file
	/// throws; the tree edits made before the try are not undone on failure.
	/// </summary>
	public bool SavePlayerData()
	{
		var sec = tsvio.rootElement;
		sec["PlayerUserData > LoginData > loginName"].attr.array = new string[]{(string)loginName};
		sec["PlayerUserData > LoginData > totalHighScore"].attr.array = new string[]{totalHighScore.ToString()};
		sec["PlayerUserData > LoginData > levelHighScore"].attr.array = new string[]{levelHighScore.ToString()};
		sec["PlayerUserData > LoginData > IP"].attr.array = new string[]{(string)ipAddress};
		// Binds an unbound save to this device on its first save: an empty device or the fixed
		// literal is replaced by SystemInfo.deviceUniqueIdentifier and stored.
		if(device == string.Empty || device == "HPsdggrw")
		{
			device = SystemInfo.deviceUniqueIdentifier;
			sec["PlayerUserData > LoginData > device"].attr.array = new string[]{(string)device};
		}

		sec["PlayerUserData > Gems"].attr.array = new string[]{gems.ToString()};
		sec["PlayerUserData > RemainStars"].attr.array = new string[]{remainStars.ToString()};
		sec["PlayerUserData > LastLevel"].attr.array = new string[]{lastLevel.ToString()};
		sec["PlayerUserData > RemainSkillPoint"].attr.array = new string[]{remainSkillPoint.ToString()};
		sec["PlayerUserData > SelectedHero"].attr.array = new string[]{selectedHero.ToString()};

		sec["PlayerUserData > UnlockedLevel > CurrentLevel"].attr.array = new string[]{currentLevel.ToString()};

		foreach(var kv in secretLevel)
		{	
			// Booleans go back as "1" or "0", the form Start reads.
			sec["PlayerUserData > UnlockedLevel > SecretLevel > "+kv.Key].attr.array = new string[]{kv.Value ? "1":"0"};
		}
		foreach(var kv in tower)
		{	
			sec["PlayerUserData > Tower >"+kv.Key].attr.array = new string[]{kv.Value ? "1":"0"};
		}

		// List fields overwrite elements of the array already in the tree instead of replacing it,
		// so the stored array must already hold at least as many elements as the field; three
		// unlocked heroes need three stored values.
		for(int k=0; k<unlockedHero.Length; k++)
			sec["PlayerUserData > Shop > UnlockedHero"].attr.array[k] = unlockedHero[k].ToString();

		foreach(var kv in skillItem)
		{	
			sec["PlayerUserData > Shop > SkillItem >"+kv.Key].attr.array = new string[]{kv.Value.ToString()};
		}

		foreach(var kv in hero)
		{	
			for(int j=0; j<kv.Value.Length; j++)
				sec["PlayerUserData > Hero >"+kv.Key].attr.array[j] = kv.Value[j].ToString();
		}

		foreach(var kv in technic)
		{	

			// Only the level is written back for each technic entry; its cost list stays as
			// loaded.
			sec["PlayerUserData > Technic >"+kv.Key+"> level"].attr.array = new string[]{kv.Value.level.ToString()};

		}

		foreach(var kv in levelStar)
		{	
			for(int j=0; j<kv.Value.Length; j++)
				sec["PlayerUserData > LevelStar >"+kv.Key].attr.array[j] = kv.Value[j].ToString();
		}

		for(int k=0; k<EAGNumber.Length; k++)
			sec["PlayerUserData > EAGNumber"].attr.array[k] = EAGNumber[k].ToString();

		for(int k=0; k<Guide.Length; k++)
			sec["PlayerUserData > Guide"].attr.array[k] = Guide[k].ToString();

		// The whole tree, including entries not touched above, is serialized from the root and
		// encrypted before the file is opened.
		string t = tsvio.TreeToString(tsvio.rootElement, 0);
    	t = aes_.Encrypt(t);

		try{
	        datapath = Application.persistentDataPath+"/"+fpath;
	        // FileMode.Create truncates an existing save, and the using block closes the writer
	        // before true is returned.
	        using(StreamWriter sw = new StreamWriter(File.Open(datapath, System.IO.FileMode.Create), Encoding.UTF8))
	        	sw.Write(t);
	        return true;
		}
		catch { Debug.Log("save error"); return false; }

	}

	/// <summary>
	/// Adds no gems to both the session counter GameMainUI2.spawnedGems and the total on _intance
	/// without saving; the notice text is the same whatever no is.
	/// </summary>
	public void GetBonusGem(int no)
	{	
		GameMainUI2.spawnedGems+=no;
		_intance.gems+=no;
		NGUINotify._instance.AddNotify("Get 2 gems for Ad. bonus!");
	}
}
