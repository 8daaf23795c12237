/*
 * Drives one circular menu in two modes: a tower menu with upgrade, sell and rally buttons for a
 * built tower, and a build menu with one button per buildable tower at the chosen build point.
 * UpdateTowerCircleMenu and UpdateBuildCircleMenu refill the button list of cat and open the menu.
 * A coroutine then refreshes prices, enabled state and textures every half second, while Update
 * keeps the menu pinned on screen to its tower or build point. Buttons call back into this object
 * by method name, and towerMenu, buildMenu, lastTower and lastBuildPos are the state every path
 * reads and clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCircleMenu : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so whichever instance awakes last is the one held here.
	/// </summary>
	public static GameCircleMenu _instance;
	
	public CircularMenu menu;

	[HideInInspector]public UnitTower lastTower;
	/// <summary>
	/// Only the menu's first category is used; Start takes it, and every rebuild clears and refills
	/// its buttonList.
	/// </summary>
	public CircularMenuCategory cat;
	public Texture2D defautBtTex;
	
	public Texture2D upgradeTex;
	public Texture2D upgradeWTex;
	
	public Texture2D sellTex;
	public Texture2D rallyTex;
	
	public Texture2D selectedTex;
	public Texture2D selectedWTex;

	public Texture2D lockedTex;
	
	public GUIStyle btlabelStyle;
	
	private Camera cam;
	
	/// <summary>
	/// Vector3.up*99 marks that no build point is held; Update and UpdateBuildCircleMenu compare
	/// against this exact value, and the hide and clear methods restore it.
	/// </summary>
	private Vector3 lastBuildPos=Vector3.up*99;
	
	private bool towerMenu;//										show tower menu
	private bool buildMenu;//										show build menu
	/// <summary>
	/// Button codes from the last tower-menu build; RefreshTowerCircleMenu walks it by index
	/// against cat.buttonList, so both must keep the same length and order.
	/// </summary>
	private List<string> lastlist;
	
	/// <summary>
	/// Scratch slot written by the build-menu loops and by BuildTower.
	/// </summary>
	private UnitTower lastBuildTower;
	
	void Awake()
	{
		_instance=this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Start needs the menu to have at least one category, and the category's name header is
		// hidden.
		cat=menu.menuCategories[0];
		cat.showCategoryName=false;

		cam=Camera.main;
		
		StartCoroutine("DynamicRefreshMenu");
	}
	
	/// <summary>
	/// Re-runs the refresh for whichever mode is active every 0.5 seconds, so prices, enabled state
	/// and textures follow resource changes without the menu being reopened; the loop never ends on
	/// its own.
	/// </summary>
	IEnumerator DynamicRefreshMenu()
	{
		while(true)
		{
			if(towerMenu)
				RefreshTowerCircleMenu();
			if(buildMenu)
				RefreshBuildCircleMenu();
		
			yield return new WaitForSeconds (.5F);
		}
	}
	
	
	
	void Update()
	{
		// If the tower selection is dropped elsewhere in the UI, the menu closes here; otherwise
		// the menu follows the tower each frame.
		if(towerMenu)//tower menu
		{
			if(UI.ui.currentSelectedTower==null)
			{
				lastTower=null;
				menu.HideMenu();
			}
			
			if(lastTower!=null)
			{
				Vector3 vect=Camera.main.WorldToViewportPoint(lastTower.transform.position);
				// Viewport y grows upward, and 1-y turns it into a top-down value, so a tower at
				// viewport y 0.8 gives 0.2; the flipped point is stored as this object's position.
				vect.y=1-vect.y;
				transform.position=vect;
			}
		}
		
		// The sentinel check keeps the menu from moving while no build point is held.
		if(buildMenu && lastBuildPos!=Vector3.up*99)
		{
			Vector3 vect=Camera.main.WorldToViewportPoint(lastBuildPos);
			vect.y=1-vect.y;
			transform.position=vect;
		}
	}
		
	/// <summary>
	/// Builds the tower menu from button codes: U upgrades to the next level, R starts rally-point
	/// setting, S sells, and U+n upgrades straight to level n. Choosing the same tower again closes
	/// the menu instead.
	/// </summary>
	public void UpdateTowerCircleMenu(UnitTower t,List<string> list)
	{
		towerMenu=true;
		buildMenu=false;
		
		if(!t.IsBuilt())
			return;
		
		// Opening the tower menu drops any pending build point.
		BuildManager.ClearBuildPoint();

		if(lastTower==t)
		{			
			HideTowerMenu();
			return;
		}
		
  		lastTower=t;
		Vector3 vect=Camera.main.WorldToViewportPoint(t.thisT.position);
		vect.y=1-vect.y;
		transform.position=vect;
		
		SetCameraToFitMenu(vect);
	

		cat.buttonList.Clear();
		
		lastlist=list;
		// Counts U+ buttons in the order they appear and indexes the override texture arrays, so
		// the second U+ button uses entry 1 whatever level it names.
		int upgradeBtCount=0;
		
		foreach(string bt in list)
		{
			CircularMenuButton newBt=cat.AddButton();
			newBt.name=bt;
			
			switch(newBt.name)
			{
			case "U":
				Texture2D upTexU=null;
				if(lastTower.IsLevelCapped())//													level is capped, can not upgrade
				{
					newBt.canPress=false;
					upTexU=upgradeWTex;
				}
				else
				{
					// Only resource 0 is compared, against the first cost entry.
					if(GameControl.GetResourceVal(0)>=lastTower.GetCost()[0])//					enough resource
					{
						newBt.canPress=true;
						upTexU=upgradeTex;
					}
					else																		//not enough
					{
						newBt.canPress=false;
						upTexU=upgradeWTex;
					}
					
					newBt.btLabel=lastTower.GetCost()[0].ToString();
				}
				
				newBt.needConfirm=true;

				
				// Runs after the affordability check so a lock overrides it; for U the lock array
				// is indexed by the current level.
				DealWithUpdateLock(lastTower,newBt,ref upTexU,lastTower.GetLevel());
				
				newBt.buttonStyle.normal.background=upTexU;
				newBt.buttonStyle.hover.background=upTexU;
				newBt.buttonStyle.active.background=upTexU;
				newBt.lastTexture=upTexU;
				
				break;
			case "R":
				newBt.buttonStyle.normal.background=rallyTex;
				newBt.buttonStyle.hover.background=rallyTex;
				newBt.buttonStyle.active.background=rallyTex;
				newBt.lastTexture=rallyTex;
				
				newBt.needConfirm=false;
				break;
			case "S":
				newBt.buttonStyle.normal.background=sellTex;
				newBt.buttonStyle.hover.background=sellTex;
				newBt.buttonStyle.active.background=sellTex;
				newBt.lastTexture=sellTex;
				newBt.btLabel=lastTower.GetTowerSellValue()[0].ToString();
				
				newBt.needConfirm=true;
				break;
			}
			
			// The codes U, R and S match the private methods of the same names below, and
			// elementToCall points at this object so presses come back here.
			newBt.elementToCall=gameObject;
			newBt.functionToCall=newBt.name;
			
			// For U+3, lvl is 3, the label and check use the level 3 cost, a press calls
			// UpgradeToLevel(3), and the lock lookup uses index 2.
			if(newBt.name.Contains("U+"))
			{
				int lvl=int.Parse(newBt.name.Split('+')[1]);
				
				Texture2D upTex=null;
				
				if(GameControl.GetResourceVal(0)>=lastTower.GetSpeicfyLevelCost(lvl)[0])//enough resource
				{
					upTex=lastTower.GetCurrentStat().overrideLevelActiveTex[upgradeBtCount];
					newBt.canPress=true;
				}
				else
				{
					upTex=lastTower.GetCurrentStat().overrideLevelInActiveTex[upgradeBtCount];			
					newBt.canPress=false;
				}
				
				
				newBt.elementToCall=gameObject;
				newBt.functionToCall="UpgradeToLevel";
				newBt.paramInt=lvl;
				newBt.needConfirm=true;
				newBt.btLabel=lastTower.GetSpeicfyLevelCost(lvl)[0].ToString();
				DealWithUpdateLock(lastTower,newBt,ref upTex,lvl-1);
				
				newBt.buttonStyle.normal.background=upTex;
				newBt.buttonStyle.hover.background=upTex;
				newBt.buttonStyle.active.background=upTex;
				newBt.lastTexture=upTex;

				upgradeBtCount++;
			}
		}

		menu.ShowMenu();
	}
	
	/// <summary>
	/// Updates the buttons built by UpdateTowerCircleMenu in place instead of recreating them,
	/// relying on cat.buttonList still matching lastlist index for index.
	/// </summary>
	public void RefreshTowerCircleMenu()
	{
		if(lastlist==null||lastTower==null)
			return;
		
		int upgradeBtCount=0;
		for(int i=0;i<lastlist.Count;i++)
		{
			string bt=lastlist[i];
			CircularMenuButton newBt=cat.buttonList[i];
			newBt.name=bt;
			
			switch(newBt.name)
			{
			case "U":
				
				Texture2D upTexU=null;
				if(lastTower.IsLevelCapped())//													level is capped, can not upgrade
				{
					newBt.canPress=false;
					upTexU=upgradeWTex;
				}
				else
				{
					if(GameControl.GetResourceVal(0)>=lastTower.GetCost()[0])//					enough resource
					{
						newBt.canPress=true;
						upTexU=upgradeTex;
					}
					else																		//not enough
					{
						newBt.canPress=false;
						upTexU=upgradeWTex;
					}
					
					newBt.btLabel=lastTower.GetCost()[0].ToString();
				}
				
				newBt.needConfirm=true;

				
				DealWithUpdateLock(lastTower,newBt,ref upTexU,lastTower.GetLevel());				
				
				newBt.buttonStyle.normal.background=upTexU;
				newBt.buttonStyle.hover.background=upTexU;
				newBt.buttonStyle.active.background=upTexU;
				newBt.lastTexture=upTexU;
				
				break;
			case "R":
				newBt.buttonStyle.normal.background=rallyTex;
				newBt.buttonStyle.hover.background=rallyTex;
				newBt.buttonStyle.active.background=rallyTex;
				newBt.lastTexture=rallyTex;
			
				newBt.needConfirm=false;
				break;
			case "S":
				newBt.buttonStyle.normal.background=sellTex;
				newBt.buttonStyle.hover.background=sellTex;
				newBt.buttonStyle.active.background=sellTex;
				newBt.lastTexture=sellTex;
				newBt.btLabel=lastTower.GetTowerSellValue()[0].ToString();
				
				newBt.needConfirm=true;
				break;
			}
			
			newBt.elementToCall=gameObject;
			newBt.functionToCall=newBt.name;
			
			if(newBt.name.Contains("U+"))
			{
				int lvl=int.Parse(newBt.name.Split('+')[1]);
				
				Texture2D upTex=null;
				
				if(GameControl.GetResourceVal(0)>=lastTower.GetSpeicfyLevelCost(lvl)[0])//enough resource
				{
					upTex=lastTower.GetCurrentStat().overrideLevelActiveTex[upgradeBtCount];
					newBt.canPress=true;
				}
				else
				{
					upTex=lastTower.GetCurrentStat().overrideLevelInActiveTex[upgradeBtCount];			
					newBt.canPress=false;
				}
				
				
				newBt.elementToCall=gameObject;
				newBt.functionToCall="UpgradeToLevel";
				newBt.paramInt=lvl;
				newBt.needConfirm=true;
				newBt.btLabel=lastTower.GetSpeicfyLevelCost(lvl)[0].ToString();	
				
				DealWithUpdateLock(lastTower,newBt,ref upTex,lvl-1);
				
				newBt.buttonStyle.normal.background=upTex;
				newBt.buttonStyle.hover.background=upTex;
				newBt.buttonStyle.active.background=upTex;
				newBt.lastTexture=upTex;			
				
				upgradeBtCount++;
			}
			
			
			// Restoring the base textures above wipes any highlight, so a selected button is
			// highlighted again after its refresh.
			if(newBt.isSelected)
				SelectOneButton(newBt);
		}
	}
	
	/// <summary>
	/// A button is locked when the LevelConfiger array for the tower's class holds 1 at lvl. It
	/// then shows lockedTex and can be neither pressed nor confirmed. Only the four checked classes
	/// can be locked.
	/// </summary>
	void DealWithUpdateLock(UnitTower tower,CircularMenuButton bt,ref Texture2D t,int lvl)
	{
		if(tower.towerClass==_TowerClass.Arrow && LevelConfiger._instance.ArrowLock[lvl]==1)
		{
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;		
		}
		if(tower.towerClass==_TowerClass.Cannon && LevelConfiger._instance.PaoLock[lvl]==1)
		{
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;				
		}
			
		if(tower.towerClass==_TowerClass.Magic && LevelConfiger._instance.MagicLock[lvl]==1)
		{	
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;					
		}
		
		if(tower.towerClass==_TowerClass.Barrack && LevelConfiger._instance.BarrackLock[lvl]==1)
		{
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;									
		}
	}
	
	/// <summary>
	/// Applies the same lock rule as DealWithUpdateLock, fixed at entry 0, which the build menu
	/// uses for placing a new tower of that class.
	/// </summary>
	void DealWithTowerLocks(UnitTower tower,CircularMenuButton bt,ref Texture2D t)
	{
		if(tower.towerClass==_TowerClass.Arrow && LevelConfiger._instance.ArrowLock[0]==1)
		{
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;		
		}
		if(tower.towerClass==_TowerClass.Cannon && LevelConfiger._instance.PaoLock[0]==1)
		{
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;				
		}
			
		if(tower.towerClass==_TowerClass.Magic && LevelConfiger._instance.MagicLock[0]==1)
		{	
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;					
		}
		
		if(tower.towerClass==_TowerClass.Barrack && LevelConfiger._instance.BarrackLock[0]==1)
		{
			t=lockedTex;
			bt.needConfirm=false;
			bt.canPress=false;									
		}
	}
	
	// show the select button
	public void SelectOneButton(CircularMenuButton bt)
	{
		// Every button goes back to its base texture and is deselected before the chosen one is
		// marked.
		foreach(CircularMenuButton b in cat.buttonList)
		{
			b.buttonStyle.normal.background=b.lastTexture;
			b.buttonStyle.hover.background=b.lastTexture;
			b.buttonStyle.active.background=b.lastTexture;
			
			b.isSelected=false;
		}
		
		bt.isSelected=true;
		Texture2D tr=null;
		
		// A button that cannot be pressed gets the dimmed selected texture.
		if(bt.canPress)
			tr=selectedTex;
		else
			tr=selectedWTex;
		
		bt.buttonStyle.normal.background=tr;
		bt.buttonStyle.hover.background=tr;
		bt.buttonStyle.active.background=tr;
		
		// Build buttons also preview the tower's range at the build point; HideBuildMenu turns
		// that preview off.
		if(bt.functionToCall=="BuildTower")
		{
			GameControl.gameControl.ShowSpecificRange(lastBuildPos,bt.towerRange,true);
			
		}
	}
	
	/// <summary>
	/// Opens the build menu at the point held by BuildManager, or closes it when the same point is
	/// chosen while the build menu is already open.
	/// </summary>
	public void UpdateBuildCircleMenu()
	{
		if(lastBuildPos==BuildManager.GetBuildInfo().position && buildMenu)
		{
			HideBuildMenu();
			return;
		}
		
		towerMenu=false;
		buildMenu=true;
		lastTower=null;
		cat.buttonList.Clear();
		lastBuildPos=BuildManager.GetBuildInfo().position;
		
		Vector3 vect=Camera.main.WorldToViewportPoint(lastBuildPos);
		vect.y=1-vect.y;
		transform.position=vect;
		
		SetCameraToFitMenu(vect);
		
		
		UnitTower[] tList=BuildManager.GetTowerList();
		
		// Buttons are added from the last tower to the first, so with three towers button 0 is
		// tower 2 and button 2 is tower 0; paramInt keeps the real tower index for BuildTower.
		for(int i=tList.Length-1;i>=0;i--)
		{
			lastBuildTower=tList[i];
			
			CircularMenuButton bt=cat.AddButton();
			Texture2D tr=null;
			
			if(GameControl.GetResourceVal(0)>=lastBuildTower.GetCost()[0])//enough resource
			{
				tr=lastBuildTower.icon as Texture2D;			
				bt.canPress=true;
			}
			else																//not enough
			{
				tr=lastBuildTower.iconBW as Texture2D;
				bt.canPress=false;
			}

			bt.elementToCall=gameObject;
			bt.functionToCall="BuildTower";
			bt.paramInt=i;
			bt.needConfirm=true;
			
			// towerRange is set only here; refreshes keep the value from this build.
			bt.towerRange=lastBuildTower.baseStat.range;
			bt.btLabel=lastBuildTower.GetCost()[0].ToString();

			DealWithTowerLocks(lastBuildTower,bt,ref tr);
			
			bt.buttonStyle.normal.background=tr;
			bt.buttonStyle.hover.background=tr;
			bt.buttonStyle.active.background=tr;
			bt.lastTexture=tr;
		}
		
		menu.ShowMenu();
	}
	
	public void RefreshBuildCircleMenu()
	{
		// Nothing to refresh before the build menu has been built.
		if(cat.buttonList.Count<=0)
			return;
		
		
		UnitTower[] tList=BuildManager.GetTowerList();
		
		for(int i=tList.Length-1;i>=0;i--)
		{
			lastBuildTower=tList[i];
			
			// Undoes the reverse order: tower i sits at button Length-1-i.
			CircularMenuButton bt=cat.buttonList[tList.Length-1-i];
			Texture2D tr=null;
			
			
			if(GameControl.GetResourceVal(0)>=lastBuildTower.GetCost()[0])//enough resource
			{
				tr=lastBuildTower.icon as Texture2D;			
				bt.canPress=true;
			}
			else																//not enough
			{
				tr=lastBuildTower.iconBW as Texture2D;
				bt.canPress=false;
			}

			bt.elementToCall=gameObject;
			bt.functionToCall="BuildTower";
			bt.paramInt=i;
			bt.needConfirm=true;
			
			bt.btLabel=lastBuildTower.GetCost()[0].ToString();
			
			DealWithTowerLocks(lastBuildTower,bt,ref tr);
			
			bt.buttonStyle.normal.background=tr;
			bt.buttonStyle.hover.background=tr;
			bt.buttonStyle.active.background=tr;
			bt.lastTexture=tr;
			
			if(bt.isSelected)
				SelectOneButton(bt);
		}
	}
	

	
	
	/// <summary>
	/// Asks the TouchCamera on the main camera to move when the menu point is near an edge.
	/// Coordinates are the flipped viewport ones, so y below 0.15 means near the top. A point at
	/// (0.05, 0.9) triggers both the left and the bottom move.
	/// </summary>
	public void SetCameraToFitMenu(Vector3 pos)
	{
		if(pos.x<0.1F)
			cam.GetComponent<TouchCamera>().CameraLeftUpBound();
		
		if(pos.x>0.9F)
			cam.GetComponent<TouchCamera>().CameraToRightBound();
		
		if(pos.y<0.15F)
			cam.GetComponent<TouchCamera>().CameraToUpBound();
	
		if(pos.y>0.85F)
			cam.GetComponent<TouchCamera>().CameraToBottomBound();
	}
	
	/// <summary>
	/// Build buttons call this by name with a tower index. Any message BuildManager returns is
	/// shown, and the menu and build point are cleared whatever the result.
	/// </summary>
	private void BuildTower(int id)
	{		
		lastBuildTower=BuildManager.GetTowerList()[id];
		if(lastBuildTower==null)
			return;
	
		//build tower
		string msg=BuildManager.BuildTowerPointNBuild(lastBuildTower);
		
		//display msg if has
		if(msg!=string.Empty)
			UI.DisplayMessage(msg);
		
		HideBuildMenu();
		BuildManager.ClearBuildPoint();
		lastBuildTower=null;
	}
	
	
	/// <summary>
	/// Called from U+ buttons; after upgrading it clears the selection and closes the menu.
	/// </summary>
	private void UpgradeToLevel(int lvl)
	{
		if(lastTower!=null)
		{
			lastTower.UpgradeToSpecifyLevel(lvl);
			
			GameControl.ClearSelection();
			menu.HideMenu();
			lastTower=null;
		}
	}
	
	/// <summary>
	/// Always clears the build point, the range preview and the held position, but hides the menu
	/// only in build mode, so a call in tower mode leaves the tower menu open.
	/// </summary>
	public void HideBuildMenu()
	{
		if(buildMenu)
			menu.HideMenu();
		
		BuildManager.ClearBuildPoint();
		GameControl.gameControl.ShowSpecificRange(Vector3.zero,1,false);
		lastBuildPos=Vector3.up*99;
		CircularMenu._instance.mouseOverButtons=false;
		
		buildMenu=false;
	}
	
	public void HideTowerMenu()
	{
		if(towerMenu)
		{
			menu.HideMenu();
			GameControl.ClearSelection();
			lastTower=null;
		}
		
		towerMenu=false;	
		CircularMenu._instance.mouseOverButtons=false;
	}
	
	/// <summary>
	/// Empties the buttons and drops tower and build-point state, without changing the mode flags
	/// or hiding the menu.
	/// </summary>
	public void ClearAllButtons()
	{
		cat.buttonList.Clear();
		GameControl.ClearSelection();
		lastTower=null;
		BuildManager.ClearBuildPoint();
		lastBuildPos=Vector3.up*99;
		CircularMenu._instance.mouseOverButtons=false;
	}
	
	/// <summary>
	/// True only while the menu is open and in build mode.
	/// </summary>
	public bool showingBuildMenu()
	{
		return menu.menuIsActive&&buildMenu;
	}
	
	public bool showingTowerMenu()
	{
		return menu.menuIsActive&&towerMenu;
	}
	
	/// <summary>
	/// If Upgrade returns false, message 5 is shown and the menu stays open; with no tower held,
	/// the menu simply closes.
	/// </summary>
	private void U()
	{
		if(lastTower!=null)//check upgrade state
			if(!lastTower.Upgrade())
			{
				UI.DisplayMessage(ScreenSkillManager._instance.messageItems[5]);
				return;
			}
		
		GameControl.ClearSelection();
		menu.HideMenu();
		lastTower=null;
	}
	
	/// <summary>
	/// Sells the held tower and closes the menu; lastTower must be set when this runs.
	/// </summary>
	private void S()
	{
		lastTower.Sell();
		GameControl.ClearSelection();
		menu.HideMenu();
	}
	
	/// <summary>
	/// Only hero towers enter rally-point setting mode with message 6, but the menu closes for any
	/// tower.
	/// </summary>
	private void R()
	{
		if(lastTower is UnitHeroTower)
		{
			UnitHeroTower.lastSettingTower=lastTower as UnitHeroTower;
			UnitHeroTower.SettingRallyPoint=true;
			
			UI.DisplayMessage(ScreenSkillManager._instance.messageItems[6]);
		}
		menu.HideMenu();
	}
	
}
