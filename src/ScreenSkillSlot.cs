/*
 * UI slot for one screen skill: on Start it links itself to the manager's item at its skillID and
 * finds its cross and Hint children. A click, after several guards, cancels any other prepared
 * skill and toggles this one between prepared and idle, recording the choice in the manager's
 * usingID, usingSkill and lastSlot.
 */
using UnityEngine;

public class ScreenSkillSlot : MonoBehaviour
{
	public bool LockInThisLeve = false;

	public int skillID = -1;
	
	public string activeTex = string.Empty;
	public string inactiveTex = string.Empty;

	
	ScreenSkillItem thisItem;
	
	GameObject cross;
	GameObject hint;
	// Use this for initialization
	void Start ()
	{
	
		// Needs ScreenSkillManager to exist and skillID to index its items; this link is what lets
		// the item's preparing setter take effect.
		ScreenSkillManager._instance.items[skillID].slot = this;
		
		// Both children must exist, since Find returns null for a missing one and reading
		// gameObject then throws.
		cross = transform.Find("cross").gameObject;
		hint = transform.Find("Hint").gameObject;

	}
	
	public void ShowCross(bool show)
	{
		cross.SetActive(show);
		hint.SetActive(show);

	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnSlotClick(GameObject src)
	{
		// Clicks are ignored once the game has ended, during a camera movie, while the circular
		// menu has the pointer, or with more than one touch.
		if(GameControl.gameState == _GameState.Ended){
			return;
		}

		if(DynamicMovieCameraManager._instance.processing){
			return;
		}
	
		if(CircularMenu._instance.mouseOverButtons){
			return;
		}
	
		
		if(Input.touchCount > 1)
		{
			return;
		}

		// The three magic slots are matched by object name to slotCount entries 0 to 2, and a
		// count below one blocks the click.
		if(src.name == "SMagic1" && ScreenSkillManager._instance.slotCount[0] < 1){

			return;
		}
		
		if(src.name == "SMagic2" && ScreenSkillManager._instance.slotCount[1] < 1){

			return;
		}
		
		if(src.name == "SMagic3" && ScreenSkillManager._instance.slotCount[2] < 1){
			
			return;
		}

		GameCircleMenu._instance.HideBuildMenu();
		GameCircleMenu._instance.HideTowerMenu();

		UnitHeroTower.SettingRallyPoint = false;
		
		// A different skill that is already prepared is unprepared and the manager's selection
		// cleared before this one is handled.
		if(skillID >= 0 && ScreenSkillManager._instance.usingID != skillID && ScreenSkillManager._instance.usingID >= 0)
		{
			ScreenSkillManager._instance.items[ScreenSkillManager._instance.usingID].preparing = false;
			ScreenSkillManager._instance.usingID = -1;
			ScreenSkillManager._instance.usingSkill = false;
		}
		
		if(skillID < ScreenSkillManager._instance.items.Length && skillID >= 0)
		{
			if(ScreenSkillManager._instance.items[skillID].avaliable)
			{
			
				// A second click on a prepared skill cancels it and shows message 2; otherwise it
				// becomes the prepared skill and shows message 3.
				if(ScreenSkillManager._instance.items[skillID].preparing)
				{
					ScreenSkillManager._instance.items[skillID].preparing = false;
					ScreenSkillManager._instance.usingID = -1;
					ScreenSkillManager._instance.usingSkill = false;
					ScreenSkillManager._instance.lastSlot = null;
					
					UI.DisplayMessage(ScreenSkillManager._instance.messageItems[2]);
				
				}
				else
				{

					ScreenSkillManager._instance.items[skillID].preparing = true;
					ScreenSkillManager._instance.usingID = skillID;
					ScreenSkillManager._instance.usingSkill = true;
					ScreenSkillManager._instance.lastSlot = this;
					
					GameCircleMenu._instance.HideBuildMenu();
					GameCircleMenu._instance.HideTowerMenu();
					
					UI.DisplayMessage(ScreenSkillManager._instance.messageItems[3]);
					
				}
				
				
			}
			else 
			{
				// The skill is still cooling down, so message 4 is shown and nothing else changes.
				UI.DisplayMessage(ScreenSkillManager._instance.messageItems[4]);
			}
		}
	}
}
