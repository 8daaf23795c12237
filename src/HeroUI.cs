/*
 * Drives a hero selection and skill upgrade screen, reading from and writing to the shared
 * PlayerData singleton. Start copies every hero's five skill levels into a local grid and copies
 * the free skill points into a working counter. The click handlers SetCurrentHero,
 * SetCurrentHeroSkill, HeroSkillLevelUp and ResetSkillPoint change only those local copies and
 * then refresh the labels, the level pips and the study button. SaveHeroSkillLevel writes the
 * copies back and saves. Selecting or buying a hero writes to PlayerData right away.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HeroUI : MonoBehaviour {
    public AudioClip clickA, upgradeA, closeA, resetA;
    public AudioClip[] heroClick, heroConfirm;
    public HeroItem[] heroPanel;
    public UILabel heroskillpoint, heroname, heroblood, heroattack, heroarmor, herospeed, heroskilldetail,heroskilldetail1,skillcost;	
    public UISprite heroattacksprite,heroarmorsprite, heroSprite, saveheroselectid, heroselectskill;	
    public UISprite[] heroskills;
    public Transform uigrid;
    public GameObject skillstudysprite,activeherofocus,activefocus;

	private int selectheroid;	
	private int selectheroskillid;
    /// <summary>
    /// Skill levels indexed [hero id, skill index], each from 0 to 4.
    /// </summary>
    private int[,] skillsitem;
    /// <summary>
    /// Working copy of the free points, which is spent and refunded locally and stored only by
    /// SaveHeroSkillLevel.
    /// </summary>
    private int remainskillpointUI;
    /// <summary>
    /// Index L is the price of going from level L to L+1, so the first level is free and reaching
    /// level 4 costs 0+15+30+55 = 100 in total.
    /// </summary>
    private int[] skillpointcost = new int[] { 0, 15, 30, 55 }; //每升級一次技能開銷

    void Start () {
        for (int i = 0; i < PlayerData._intance.unlockedHero.Length; i++){
            // Only heroes in state 1 get their list item's button message enabled here.
            if ((int)PlayerData._intance.unlockedHero[i] == 0) continue; //0：不可見，1：未解鎖可見，2：解鎖可見
            else if ((int)PlayerData._intance.unlockedHero[i] == 1)
                transform.Find("Camera").Find("DragPanel").Find("Heros").Find("Item"+i).GetComponent<UIButtonMessage>().enabled = true; //未解鎖可見顯示圖示
        }

        //紀錄技能狀態
        skillsitem = new int[PlayerData._intance.hero.Keys.Count, 5];
        // Rows are filled in the order the keys enumerate, and every other method indexes rows by
        // selectheroid, so the nth key must be hero id n. SaveHeroSkillLevel relies on that same
        // order to write them back.
        int cnt = 0;
        foreach (string _hero in PlayerData._intance.hero.Keys){
            for (int j = 0; j < 5; j++){
                skillsitem[cnt, j] = PlayerData._intance.hero[_hero][j];//左邊數字，右邊等級
            }
            cnt++;
        }

        //剩餘的技能點
        heroskillpoint.text = PlayerData._intance.remainSkillPoint.ToString();
        // Both the label and the counter start from the stored value, so later spending can be
        // undone until the player saves.
        remainskillpointUI = PlayerData._intance.remainSkillPoint;

        //顯示目前選擇的角色資料
        if (PlayerData._intance.selectedHero == -1) selectheroid = 0;
        else selectheroid = PlayerData._intance.selectedHero;
        heroname.text = heroPanel[selectheroid].name;
        heroblood.text = heroPanel[selectheroid].blood.ToString();
        heroattacksprite.spriteName = heroPanel[selectheroid].attacksprite;
        heroattack.text = heroPanel[selectheroid].attack.ToString();
        heroarmorsprite.spriteName = heroPanel[selectheroid].armorsprite;
        heroarmor.text = heroPanel[selectheroid].armor;
        herospeed.text = heroPanel[selectheroid].speed.ToString();
        heroSprite.spriteName = heroPanel[selectheroid].bsprite;

        //所有技能
        for (int i = 0; i < 5; i++){
            heroskills[i].spriteName = heroPanel[selectheroid].skillsspritename[i];
        }
        heroselectskill.spriteName = heroPanel[selectheroid].skillsspritename[0];
        // State 0 gets the first sprite, the hero already selected gets general_unselect, and any
        // other hero gets general_select.
        saveheroselectid.spriteName = ((int)PlayerData._intance.unlockedHero[selectheroid] == 0) ? "goumaitubiao" : ((int)PlayerData._intance.selectedHero == selectheroid) ? "general_unselect" : "general_select";
        heroselectskill.spriteName = heroPanel[selectheroid].skillsspritename[0];

        //顯示光暈物件
        if (PlayerData._intance.selectedHero != -1) {
            activeherofocus.SetActive(true);
            // The glow moves 135 units per hero slot from x = -255; for example, hero 2 sits at
            // -255 + 270 = 15.
            activeherofocus.transform.localPosition = new Vector3(-255 + 135 * PlayerData._intance.selectedHero, 0, 0);
        }

        //加入角色解鎖字串
        if ((int)PlayerData._intance.unlockedHero[selectheroid] == 1)
            CheckStudyBt();
        else
        {
            // Locked heroes can't study skills, so both the button message and its sprite are
            // turned off.
            skillstudysprite.GetComponent<UIButtonMessage>().enabled = false;
            skillstudysprite.GetComponentInChildren<UISprite>().enabled = false;
        }

        //顯示技能詳細資料
        SetSkillDetail();
        // SetSkillDetail reads selectheroskillid, which keeps the value it had before, starting at
        // 0.
        ShowSkillItem();
    }

    //************* Skill Part ****************//		

    public void ResetSkillPoint(){
		
        // Refunds every level of this hero's skills at the price it was bought for; a skill at
        // level 3 returns 0+15+30 = 45 points. Other heroes are left alone.
        for (int i = 0; i < 5; i++){
            if (skillsitem[selectheroid, i] > 0){
                for (int j = 0; j < skillsitem[selectheroid, i]; j++){
                    remainskillpointUI += skillpointcost[j];
                }
                skillsitem[selectheroid, i] = 0;
            }
        }
        heroskillpoint.text=remainskillpointUI.ToString();
		ShowSkillItem();
		CheckStudyBt();
		SoundManager.PlayCappedSFX(resetA, "reset");  
    }

    public void SetCurrentHero(GameObject src){

        // Takes the hero id from the digits after the four-character prefix of the clicked
        // object's name, so "Item3" gives 3. That id indexes heroPanel, the sound arrays and the
        // skill grid, so all of them must cover it.
        selectheroid = System.Convert.ToInt32(src.name.Substring(4));
        SoundManager.PlayCappedSFX(heroClick[selectheroid], "heroClick" + selectheroid);

        //加入角色解鎖字串		
        if ((int)PlayerData._intance.unlockedHero[selectheroid] == 1)
            CheckStudyBt();
        else
        {
            skillstudysprite.GetComponent<UIButtonMessage>().enabled = false;
            skillstudysprite.GetComponentInChildren<UISprite>().enabled = false;
        }
        
        //顯示目前選擇的角色資料
        heroname.text = heroPanel[selectheroid].name;
        heroblood.text = heroPanel[selectheroid].blood.ToString();
        heroattacksprite.spriteName = heroPanel[selectheroid].attacksprite;
        heroattack.text = heroPanel[selectheroid].attack.ToString();
        heroarmorsprite.spriteName = heroPanel[selectheroid].armorsprite;
        heroarmor.text = heroPanel[selectheroid].armor;
        herospeed.text = heroPanel[selectheroid].speed.ToString();
        heroSprite.spriteName = heroPanel[selectheroid].bsprite;

        //所有技能
        for (int i = 0; i < 5; i++)
            heroskills[i].spriteName = heroPanel[selectheroid].skillsspritename[i];

        heroselectskill.spriteName = heroPanel[selectheroid].skillsspritename[0];
        // Same three-way sprite choice as in Start.
        saveheroselectid.spriteName = ((int)PlayerData._intance.unlockedHero[selectheroid] == 0) ? "goumaitubiao" : ((int)PlayerData._intance.selectedHero == selectheroid) ? "general_unselect" : "general_select";

        //顯示光暈物件
        activeherofocus.transform.localPosition=new Vector3(-255+135*PlayerData._intance.selectedHero,0,0);

        saveheroselectid.MakePixelPerfect();

        //顯示技能詳細資料			
		SetSkillDetail();
		
		ShowSkillItem();
    }

	/// <summary>
	/// Hero state 1 toggles the saved selection on or off. Any other state is a purchase: 69 gems
	/// unlock the hero and save at once, and too few gems sends the player to the shop scene.
	/// </summary>
	public void SetSelectedHero(){
		//如果是解鎖的角色
		if((int)PlayerData._intance.unlockedHero[selectheroid]==1){			
			if((int)PlayerData._intance.selectedHero==selectheroid){//取消選擇
				activeherofocus.SetActive(false);
				// -1 means no hero is selected; Start then shows hero 0.
				PlayerData._intance.selectedHero=-1;
                saveheroselectid.spriteName = "general_select";
                
                SoundManager.PlayCappedSFX(resetA, "reset");  //取消選擇音效
			}else{//選取						
				PlayerData._intance.selectedHero=selectheroid;
                activeherofocus.SetActive(true);
                activeherofocus.transform.localPosition = new Vector3(-255 + 135 * selectheroid, 0, 0);
                saveheroselectid.spriteName = "general_unselect";

                SoundManager.PlayCappedSFX(heroConfirm[selectheroid], "heroConfirm" + selectheroid);  
            }
			
		}else{//如果是未解鎖的角色
			if(PlayerData._intance.gems>=69){//鑽石足夠
				PlayerData._intance.unlockedHero[selectheroid]=1;
				PlayerData._intance.gems-=69;
				PlayerData._intance.SavePlayerData();
                saveheroselectid.spriteName = "general_select";
                saveheroselectid.MakePixelPerfect();
            }
            else{//否則跳跳商店
                Time.timeScale = 1f;
                FadeAnim._instance.FadeAnimToScene("Shop");
            }
		}
	}

	public void SetCurrentHeroSkill(GameObject src){
		// The skill index is read from the digits after the first nine characters of the clicked
		// object's name.
		selectheroskillid=System.Convert.ToInt32(src.name.Substring(9));
		heroselectskill.spriteName=heroPanel[selectheroid].skillsspritename[selectheroskillid];		

        //選擇框
        activefocus.transform.localPosition=new Vector3(10+92*selectheroskillid,-81,0);

		if((int)PlayerData._intance.unlockedHero[selectheroid]==1){			
			// Below level 4, the button appears only if the next level's price fits the remaining
			// points. At level 4 the button stays hidden.
			if(skillsitem[selectheroid,selectheroskillid]<4){
				SetSkillDetail();
				if(skillpointcost[skillsitem[selectheroid,selectheroskillid]]<=remainskillpointUI){					
					skillstudysprite.GetComponent<UIButtonMessage>().enabled=true;
					skillstudysprite.GetComponentInChildren<UISprite>().enabled=true;
				}else{				
					skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
					skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
				}
			}else{
				SetSkillDetail();
				skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
				skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
			}
		}else{
			skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
			skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
			SetSkillDetail();
		}
        
        SoundManager.PlayCappedSFX(clickA, "clickItem");    //點擊技能一次數量後的音效   
    }

    public void HeroSkillLevelUp()
    {
		// Spends the price of the current level, raises the level, and lights the pip named by
		// skill number then new level. Raising skill index 1 to level 2 lights "22". With 40
		// points at level 2, this leaves 10 points at level 3.
		if (skillsitem [selectheroid, selectheroskillid] < 4 && skillpointcost[skillsitem[selectheroid, selectheroskillid]] <= remainskillpointUI){
			remainskillpointUI -=skillpointcost[skillsitem[selectheroid, selectheroskillid]];
            skillsitem[selectheroid, selectheroskillid]++;
            ((uigrid.Find((selectheroskillid + 1).ToString() + skillsitem[selectheroid, selectheroskillid].ToString())).GetComponent<UISprite>()).enabled = true;

            heroskillpoint.text = remainskillpointUI.ToString();
		}
		// Re-checks the button after spending; in the example above the next price of 55 exceeds
		// 10, so it is hidden.
		if (skillsitem [selectheroid, selectheroskillid] < 4) {
			if(skillpointcost[skillsitem[selectheroid, selectheroskillid]] <= remainskillpointUI){
				skillstudysprite.GetComponent<UIButtonMessage>().enabled=true;
				skillstudysprite.GetComponentInChildren<UISprite>().enabled=true;
			}else{				
				skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
				skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
			}
		}else{			
			skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
			skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
		}

		SetSkillDetail();

        SoundManager.PlayCappedSFX(upgradeA, "upgrade");
    }
	
	private void CheckStudyBt(){
		// The button shows only for a hero in state 1, with the skill below level 4 and its next
		// price affordable.
		if (skillsitem [selectheroid, selectheroskillid] < 4 && (int)PlayerData._intance.unlockedHero[selectheroid]==1) {
			if(skillpointcost[skillsitem[selectheroid, selectheroskillid]] <= remainskillpointUI){
				skillstudysprite.GetComponent<UIButtonMessage>().enabled=true;
				skillstudysprite.GetComponentInChildren<UISprite>().enabled=true;
			}else{				
				skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
				skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
			}
		}else{			
			skillstudysprite.GetComponent<UIButtonMessage>().enabled=false;
			skillstudysprite.GetComponentInChildren<UISprite>().enabled=false;
		}
	}
	
	private void ShowSkillItem(){		
		for(int i=0;i<5;i++){
		    for(int j=0;j<4;j++){
                // Pip children are named skill number then pip number, each counted from 1. A
                // skill at level 2 shows its pips 1 and 2 and hides 3 and 4.
                if (j < skillsitem[selectheroid, i])
                    (uigrid.Find((i + 1).ToString() + (j + 1).ToString()).GetComponent<UISprite>()).enabled = true;
                else
                    (uigrid.Find((i + 1).ToString() + (j + 1).ToString()).GetComponent<UISprite>()).enabled = false;
			}        
		}
	}
	
	//儲存分配的技能點數
	public void SaveHeroSkillLevel(){
		// While a fade is running, nothing is saved, but the fade to WorldMap is still requested
		// below.
		if(!FadeAnim.isFading){
			int cnt=0;
			foreach(string _hero in PlayerData._intance.hero.Keys){
				for(int i=0;i<5;i++){
					// Copies rows back in the same key order that Start used to fill them.
					PlayerData._intance.hero[_hero][i]=skillsitem[cnt,i];
				}
			    cnt++;
			}
			PlayerData._intance.remainSkillPoint=remainskillpointUI;
			PlayerData._intance.SavePlayerData();
            SoundManager.PlayCappedSFX(closeA, "clickMove");  //儲存技能點數音效
        }
		FadeAnim._instance.FadeAnimSlowToScene("WorldMap");		
	}
	
	private void SetSkillDetail(){
        if (skillsitem[selectheroid, selectheroskillid] < 4)
        {
            heroskilldetail1.text = heroPanel[selectheroid].skillschinesename[selectheroskillid] + ":";
            // Each skill owns four text entries starting at skill × 4, and the entry for the
            // current level describes the next upgrade. Skill 2 at level 1 reads entry 9.
            heroskilldetail.text = heroPanel[selectheroid].skilldetail[selectheroskillid * 4 + skillsitem[selectheroid, selectheroskillid]];
            skillcost.text = skillpointcost[skillsitem[selectheroid, selectheroskillid]].ToString();
        }else{
            heroskilldetail1.text = heroPanel[selectheroid].skillschinesename[selectheroskillid] + ":";
            // At the maximum level 4 there is no next entry, so this shows the skill's last entry
            // along with the final price.
            heroskilldetail.text = heroPanel[selectheroid].skilldetail[selectheroskillid * 4 + skillsitem[selectheroid, selectheroskillid]-1];
            skillcost.text = skillpointcost[3].ToString();
        }	
	}
}

// GENERAL UTILITY FUNCTIONS
public class LTRect{
    /// <summary>
    /// Holds a Rect built from the given position and size, with no other behaviour.
    /// </summary>
    public Rect rect;
    public LTRect(float x, float y, float width, float height){
        rect = new Rect(x, y, width, height);
    }
}
