/*
 * Loads the encyclopedia entries for enemies from a table into a dictionary keyed by row index,
 * and keeps each entry's lock state in a file. The static _instance set in Awake gives other code
 * access. Start must run before ReturnEnemyid or UnlockBaike, because it fills baikeList and form.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class BaikeLockManager : MonoBehaviour {
	
	public static BaikeLockManager _instance;
    
	public TextAsset tAsset;
	
	private Dictionary<int,BaiKeItem> baikeList;
	
	private string datapath;
	
	private OOFormArray form;
	
	void Awake (){
		_instance = this;	
	}
	
	void Start () {
		
		// On first run the bundled TextAsset is copied to persistent storage, so unlocks written
		// later survive between sessions.
		datapath = Application.persistentDataPath + "/Baike.txt";
		if(!File.Exists(datapath)){
			form = OOFormArray.ReadFromTextAsset(tAsset);
			form.SaveFormFile(datapath);
		}
		
		if(baikeList == null){
			baikeList = new Dictionary<int, BaiKeItem>();
			form = OOFormArray.ReadFromFile(datapath);
			// Rows start at 1, so row 0 is not read as an item; the keys therefore run 1, 2, 3 and
			// so on.
			for(int i =1;i<form.mRowCount;i++){
				BaiKeItem item = new BaiKeItem();
				form.SetCurrentRow(i);
				item.id = i;
				item.name = form.GetString(0);
				item.sSprite = form.GetString(1);
				item.bSprite = form.GetString(2);
				item.introduction = form.GetString(3);
				item.HP = form.GetInt("HP");
				item.attackSprite = form.GetInt(5);
				item.attack = form.GetInt("attack");
				item.armorSprite = form.GetInt(7);
				item.armor = form.GetString(8);
				item.moveSpeed = form.GetFloat("moveSpeed");
				item.locked = form.GetBool("locked");
				
				if(form.GetString("remind1") != null){
					item.remind1 = form.GetString("remind1");
				}
				
				if(form.GetString("remind2") != null){
					item.remind2 = form.GetString("remind2");
				}
				
				baikeList[i] = item;
			}
		}
	}
	
	/// <summary>
	/// Only the form and the file change here; the cached item in baikeList keeps its old locked
	/// value.
	/// </summary>
	internal void UnlockBaike(int id){
		form.SetBool(false,"locked",id);
		form.SaveFormFile(datapath);
	}

	/// <summary>
	/// Linear search by name that relies on the keys running contiguously from 1 to Count; returns
	/// null when no entry matches.
	/// </summary>
	internal BaiKeItem ReturnEnemyid(string name){
		for(int i=1;i<=baikeList.Count;i++){
			if(baikeList[i].name.Equals(name)){
				return baikeList[i];
			}
		}
		return null;
	}
}
