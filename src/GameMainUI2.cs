/*
 * In-game HUD and result screens for a tower-defense level. Awake resets the static per-level
 * counters and records the start time, Start reads the skill counts and subscribes to the static
 * game-over event, and Update polls life, money and wave progress so labels are rebuilt only when
 * a value changes. The pause and speed handlers share a set of guards: a running camera cutscene,
 * an ended game, the pointer over circular-menu buttons, and a zero time scale. Game over runs
 * through a delayed coroutine that picks the win or fail panel. For a win it then scores stars or
 * boss rewards into PlayerData and saves it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameMainUI2 : MonoBehaviour {
	
	public UICamera 	uiCam;
	
	public UILabel 		heartLabel, moneyLabel, waveLabel;
	public UISlider		waveSlider;
	public UILabel		speedLabel;
	public UISprite		audioSp;
	
	public GameObject 	pauseMenu;
	
	//top bar
	public GameObject 	topBar;
	
	//unit info panel
	public GameObject 	unitInfoPanel, skillPanel;
	public GameObject	heroAvt;
	public UILabel 	 	hpLabel, atkLabel, spdLabel, shieldLabel;
	
	//win panel
	public GameObject	winPanel, winBonusPanel;
	public UILabel	 	dieLabel, killLabel, escapeLabel;
	
	public GameObject	winBossPanel, winBossBonusPanel;
	public UILabel	 	winCountLabel, timeCostLabel;
	
	public GameObject	bigStar, starLeft, starRight;
	
	//fail panel
	public GameObject	failPanel;
	
	//subtitile
	public GameObject	subTitleParent;
	
	//dybamic guide
	public GameObject	DynamicGuide;
	
	//Enable
	public GameObject	EnableTowerPanel;
	public UILabel		trapLabel, eleckLabel, stormLabel;
	
	//alert
	public GameObject	alertSign;
	
	//Kill and BossShow
	public GameObject	bossKill, bossShow;
	
	//speed 
	public GameObject	speedBt;
	
	// Show Boss Bonus
	public GameObject[] showBonus;
	
	//Mark For Spawn Door
	public GameObject 	spawnMarkPrefab;
	
	//Global Arrow
	public UITo3D		globalCross;
	public UITo3D		globalArrow;
	
	//Show Save Data Legal Or Not
	public GameObject 	legalSave;
	
	//Spawn Button Prefab
	public GameObject	spawnButtonParent;
	
	//audio
	public AudioClip	clickPoint;
	public AudioClip	winSfx;
	public AudioClip	failSfx;
	
	public UICheckbox	sfxCheck;
	public UICheckbox	bgmCheck;
	
	//gems prefab
	public GameObject	gemsPrefab;
	public Color		gemColor;
	
	//speed cir
	private Transform 	speedCir;
	
	//private right
	private int 		lastLife;
	private int 		lastMoney;
	
	/// <summary>
	/// Per-level counters that other scripts increment; Awake zeroes them because static values
	/// would otherwise carry over from the previous scene, and CaculateStars shows them on the win
	/// panel.
	/// </summary>
	public static int 	killNo;
	public static int 	escapeNo;
	
	/// <summary>
	/// spawnedGems is shown on the win bonus panel and, in Standard and EAG modes, added to
	/// PlayerData gems.
	/// </summary>
	public static int 	gainGems;
	public static int 	spawnedGems;
	
	/// <summary>
	/// Taken from realtimeSinceStartup, so a boss run's measured duration is not shortened when the
	/// speed button doubles Time.timeScale.
	/// </summary>
	[HideInInspector]
	public float 		timeUsedBossMode;
	
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one other scripts reach.
	/// </summary>
	public static GameMainUI2 _instance;
	
	//inite information
	private int			initLife;
	
	/// <summary>
	/// Holds the wave fraction rather than the wave id, because Update compares it against the same
	/// ratio each frame.
	/// </summary>
	private float 		lastWave;
	
	//pause
	private bool		paused = false;
	
	private string 		separator = "/";
	
	private bool 		useAudio = true;
	
	/// <summary>
	/// Static so the mute choice outlives scene reloads; the pause menu seeds its checkboxes from
	/// these flags.
	/// </summary>
	public static bool 	globalMuteSFX = false;
	public static bool	globalMuteBGM = false;
	
	void Awake() {
		_instance = this;
		
		dieUnitNo = 0;
		killNo = 0;
		escapeNo = 0;
		gainGems = 0;
		spawnedGems = 0;
		
		timeUsedBossMode = Time.realtimeSinceStartup;
	}
	
	// Use this for initialization
	void Start () {
		// Captured once, so the heart label always reads current/starting, e.g. "14/20".
		initLife = GameControl.GetPlayerLife();
		// The event is static, so the matching removal in OnDisable keeps it from calling into
		// this component after the scene is gone.
		GameControl.onGameOverE += GameOverUI;
		
		// The speed button's indicator sprite, found by name next to speedLabel; the speed
		// handlers dereference it without a null check.
		speedCir = speedLabel.transform.parent.Find("Cir");
		
		ReadSkillCount();
		ShowBossBonus();
		
		admob.Admob.Instance().removeBanner();
	}
	
	/// <summary>
	/// Copies the three skill counts from PlayerData into the slot array in fixed order: 0 is trap,
	/// 1 is eleck, 2 is storm. A missing dictionary key throws. A slot with a count below 1 gets
	/// its cooldown circle filled to 1, so the button appears unavailable from the start.
	/// </summary>
	void ReadSkillCount() {
		ScreenSkillManager._instance.slotCount = new int[]{
			PlayerData._intance.skillItem["trap"],
			PlayerData._intance.skillItem["eleck"],
			PlayerData._intance.skillItem["storm"]
		};
		
		trapLabel.text 	= ScreenSkillManager._instance.slotCount[0].ToString();
		eleckLabel.text	= ScreenSkillManager._instance.slotCount[1].ToString();
		stormLabel.text	= ScreenSkillManager._instance.slotCount[2].ToString();
		
		if(ScreenSkillManager._instance.slotCount[0]<1)
			skillPanel.transform.Find("MagicPanel/SMagic1/CDCircle").GetComponent<UISprite>().fillAmount = 1;
		if(ScreenSkillManager._instance.slotCount[1]<1)
			skillPanel.transform.Find("MagicPanel/SMagic2/CDCircle").GetComponent<UISprite>().fillAmount = 1;
		if(ScreenSkillManager._instance.slotCount[2]<1)
			skillPanel.transform.Find("MagicPanel/SMagic3/CDCircle").GetComponent<UISprite>().fillAmount = 1;
	}
	
	// Update is called once per frame
	void Update () {
		// lastLife starts at 0, so the first frame with a nonzero life writes the label; after
		// that the text changes only when the value does.
		if(lastLife != GameControl.GetPlayerLife()){
			lastLife = GameControl.GetPlayerLife();
			heartLabel.text = (lastLife).ToString() + separator + initLife.ToString();
		}
		
		if(lastMoney != ResourceManager.GetMoney()){
			lastMoney = ResourceManager.GetMoney();
			moneyLabel.text = lastMoney.ToString();
		}
		
		// Progress is current wave over total, e.g. wave 3 of 10 gives 0.3 on the slider.
		if(lastWave != (float)SpawnManager.GetCurrentWaveID()/(float)SpawnManager.GetTotalWaveCount()){
			lastWave = (float)SpawnManager.GetCurrentWaveID()/(float)SpawnManager.GetTotalWaveCount();
			waveSlider.sliderValue = lastWave;
		}
		// Unlike the values above, the wave label is rebuilt every frame.
		waveLabel.text = SpawnManager.GetCurrentWaveID().ToString() + separator + SpawnManager.GetTotalWaveCount().ToString();
		
		//OnKey ESC
		if( Input.GetKeyDown(KeyCode.Escape) )
			ForcePause();
	}
	
	/// <summary>
	/// Toggles the pause menu. The guards reject clicks during a cutscene, after the game has
	/// ended, while the pointer is over the circular menu, or while time is already stopped.
	/// UI.ui.TogglePause runs on both the pause and the resume branch, so it flips in step with the
	/// paused flag.
	/// </summary>
	public void OnPauseClick() {
		if(DynamicMovieCameraManager._instance.processing)
			return;
		
		if(GameControl.gameState == _GameState.Ended)
			return;
		
		if( CircularMenu._instance.mouseOverButtons )
			return;
		
		if(Time.timeScale == 0) 
			return;
		
		HideAllSpawnBtLabel();
		
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
		
		paused = !paused;
		
		//showPause menu
		pauseMenu.SetActive(paused);
		if(paused){
			//show banner
			if( Random.Range(0,1.0f) < 0.5f )
				admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_RIGHT, 0);
			
			// Checked means sound on, hence the inversion. The values are set before the menu
			// animates in so the boxes reflect the current mute flags.
			sfxCheck.startsChecked = !globalMuteSFX;
			bgmCheck.startsChecked = !globalMuteBGM;
			
			// Closes the build menu so none of its buttons stay usable behind the pause menu.
			GameCircleMenu._instance.ClearAllButtons();
			GameCircleMenu._instance.menu.menuIsActive = false;
			
			pauseMenu.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
		}
		else{
			admob.Admob.Instance().removeBanner();
		}
		
		UI.ui.TogglePause();
	}
	
	/// <summary>
	/// Escape-key path. It uses the same guards as OnPauseClick but only opens the menu and never
	/// toggles it closed. The banner roll comes after TogglePause.
	/// </summary>
	void ForcePause(){
		if(DynamicMovieCameraManager._instance.processing)
			return;
		
		if(GameControl.gameState == _GameState.Ended)
			return;
		
		if( CircularMenu._instance.mouseOverButtons )
			return;
		
		if(Time.timeScale == 0) 
			return;
		
		pauseMenu.SetActive(true);
		paused = true;
		
		HideAllSpawnBtLabel();
		
		sfxCheck.startsChecked = !globalMuteSFX;
		bgmCheck.startsChecked = !globalMuteBGM;
		
		GameCircleMenu._instance.ClearAllButtons();
		GameCircleMenu._instance.menu.menuIsActive = false;
		
		pauseMenu.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
			
		UI.ui.TogglePause();
		
		//show banner
		if( Random.Range(0,1.0f) < 0.5f )
			admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_RIGHT, 0);
	}
	
	/// <summary>
	/// Same sequence as ForcePause without the banner roll; the string argument is not read.
	/// </summary>
	void ForcePause(string par){
		if(DynamicMovieCameraManager._instance.processing)
			return;
		
		if(GameControl.gameState == _GameState.Ended)
			return;
		
		if( CircularMenu._instance.mouseOverButtons )
			return;
		
		if(Time.timeScale == 0) 
			return;
		
		pauseMenu.SetActive(true);
		paused = true;
		HideAllSpawnBtLabel();
		
		sfxCheck.startsChecked = !globalMuteSFX;
		bgmCheck.startsChecked = !globalMuteBGM;
		
		GameCircleMenu._instance.ClearAllButtons();
		GameCircleMenu._instance.menu.menuIsActive = false;
		
		pauseMenu.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
			
		UI.ui.TogglePause();
	}
	
	/// <summary>
	/// Runs with no guards and always calls TogglePause, so it only stays in step when the game is
	/// currently paused.
	/// </summary>
	public void ClosePauseMenu() {
		paused = false;
		pauseMenu.SetActive(false);
		
		UI.ui.TogglePause();
		
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
		
		admob.Admob.Instance().removeBanner();
	}
	
	/// <summary>
	/// Cycles the game speed between 1x and 2x: from 1 the increment gives 2, and from 2 it gives
	/// 3, which wraps back to 1. The background sprite marks the active speed. It is blocked while
	/// paused and under the same guards as pausing.
	/// </summary>
	public void OnSpeedClick(){
		if(DynamicMovieCameraManager._instance.processing)
			return;
		
		if(GameControl.gameState == _GameState.Ended)
			return;
		
		if( CircularMenu._instance.mouseOverButtons )
			return;
		
		if(paused)
			return;
		
		Time.timeScale++;
		if(Time.timeScale>2)
			Time.timeScale = 1;
		
		if(Time.timeScale == 1)
			speedCir.transform.parent.Find("Background").GetComponent<UISprite>().spriteName = "pauseEmpty";
		
		if(Time.timeScale == 2)
			speedCir.transform.parent.Find("Background").GetComponent<UISprite>().spriteName = "pauseEmptyR";
		
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
	}
	
	/// <summary>
	/// Same 1x/2x cycle with no guards. It shows the indicator sprite only at 2x, rather than
	/// swapping the background sprite.
	/// </summary>
	public void OnSpeedForceClick(){
		Time.timeScale++;
		if(Time.timeScale>2)
			Time.timeScale = 1;
		
		if(Time.timeScale == 1){
			speedCir.gameObject.SetActive(false);
			speedCir.GetComponent<UISprite>().spriteName = "pauseEmpty";
		}
		
		if(Time.timeScale == 2){
			speedCir.gameObject.SetActive(true);
			speedCir.GetComponent<UISprite>().spriteName = "pauseEmptyR";
		}
	}
	
	/// <summary>
	/// Used on game over, so the 2-second result delay in WaitUI, which runs on scaled time, is not
	/// halved.
	/// </summary>
	public void ForceSpeedToNormal(){
		Time.timeScale=1;
		speedCir.transform.parent.Find("Background").GetComponent<UISprite>().spriteName = "pauseEmpty";
	}
	
	//pause menu
	public void OnPauseMenuQuitClick() {
		// Time.timeScale is global and survives scene loads, so it is reset before leaving the
		// level.
		Time.timeScale = 1;
		FadeAnim._instance.FadeAnimToScene("WorldMap");
		
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
	}
	
	public void OnPauseMenuRestartClick() {
		Time.timeScale = 1;
		// Reloads the current scene by index directly, with no fade.
		Application.LoadLevel(Application.loadedLevel);
		
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
	}
	
	/// <summary>
	/// Flips only the icon and the useAudio flag. The "off" icon is drawn at 30x50 and the "on"
	/// icon at 50x50.
	/// </summary>
	public void OnPauseMenuAudioClick() {
		audioSp.spriteName = "IconSoundOff";
		useAudio = !useAudio;
		
		if(!useAudio){
			audioSp.spriteName = "IconSoundOff";
			audioSp.transform.localScale = new Vector3(30,50,1);
		}
		else{
			audioSp.spriteName = "IconSoundOn";
			audioSp.transform.localScale = new Vector3(50,50,1);
		}
	}
	
	
	//unit info panel
	public void ShowUnitInfoPanel(bool show, Unit u = null) {
		
		if( !topBar.activeInHierarchy )
			return;
			
		if(show) {
			unitInfoPanel.SetActive(true);
			
			if(u != null) {
				if(u is UnitTower) {
					UnitTower tower = u as UnitTower;
					hpLabel.text  = ((int)tower.HPAttribute.fullHP).ToString();
					atkLabel.text = ((int)tower.GetDamage()).ToString();
					spdLabel.text = "X";
					shieldLabel.text = "X";
				}
				
				if(u is UnitCreep) {
					UnitCreep creep = u as UnitCreep;
					hpLabel.text  = ((int)creep.HPAttribute.fullHP).ToString();
					
					UnitCreepAttack creepA = creep.GetComponent<UnitCreepAttack>();
					if(creepA != null) {
						atkLabel.text = ((int)creepA.damage).ToString();
					}
					else {
						atkLabel.text = "X";
					}
					
					spdLabel.text = ((int)creep.moveSpeed).ToString();
					shieldLabel.text = "X";
				}
				
				if(u is UnitHero) {
					UnitHero hero = u as UnitHero;
					
					hpLabel.text  = ((int)hero.HPAttribute.fullHP).ToString();
					
					UnitHeroAttack heroA = hero.GetComponent<UnitHeroAttack>();
					if(heroA != null) {
						atkLabel.text = ((int)heroA.damage).ToString();
					}
					else {
						atkLabel.text = "X";
					}
					
					spdLabel.text = ((int)hero.moveSpeed).ToString();
					shieldLabel.text = "X";
				}
			}
		}
		else {
			unitInfoPanel.SetActive(false);
		}
	}
	
	
	//win
	public void OnWinRestartLevelButton() {
		// Reloads the level through the fade animation, unlike the pause-menu restart.
		Time.timeScale = 1;
		FadeAnim._instance.FadeReloadScene();
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
	}
	
	public void OnWinContinueButton() {
		Time.timeScale = 1;
		FadeAnim._instance.FadeAnimToScene("WorldMap");
		SoundManager.PlaySFX(SoundManager.Load("clickItem"));
	}
	
	
	
	//hero bt rotate click
	public void OnHeroBtClick() {
		// Hero selection is deferred by one frame through WaitOneFrameGo.
		StartCoroutine(WaitOneFrameGo());
	}

	
	//go to shop
	public void OnGoShopClick() {
		// The time scale is reset even when the JBreaked flag stops the move to the shop.
		Time.timeScale = 1;
		
		if( TitleUI.JBreaked )
			return;
		
		FadeAnim._instance.FadeAnimToScene("Shop");
	}
	
	
	IEnumerator WaitOneFrameGo() {
		yield return null;
		
		// Unity's implicit bool test on PlayerHeroManager skips the call when that manager is
		// absent from the scene.
		if(PlayerHeroManager._instance)
			PlayerHeroManager._instance.SelectHeroByClickBt();
	}
	
	
	
	//game over
	void GameOverUI(bool win) {
		// Repeated game-over events after the state is Ended are ignored. The subtitles are pushed
		// to z=1000 to take them off screen.
		if( GameControl.gameState == _GameState.Ended )
			return;
		
		ForceSpeedToNormal();
		
		StartCoroutine( WaitUI(win) );
		
		subTitleParent.transform.position = Vector3.forward * 1000;
	}
	
	public static int dieUnitNo = 0;
	
	/// <summary>
	/// Waits 2 seconds, then shows the result. A "win" reported with zero player life is handled as
	/// a failure unless the win panel is already up. On the real fail branch, nothing happens if
	/// the win panel is already showing. Levels below 3 hide the shop button and spark on the fail
	/// panel.
	/// </summary>
	IEnumerator WaitUI(bool win) {
		yield return new WaitForSeconds(2.0f);
		
		if(win) {
			if(GameControl.GetPlayerLife()==0 && !winPanel.activeInHierarchy){
				failPanel.SetActive(true);
				GameControl.gameState = _GameState.Ended;
				
				failPanel.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
				
				//remove button and spark
				if( (int)PlayerData._intance.currentLevel < 3) {
					failPanel.transform.Find("Parent/ShopButton").gameObject.SetActive(false);
					failPanel.transform.Find("Parent/Spark").gameObject.SetActive(false);
				}
				
				//camera fit
				WinCamera(false);
				
				AudioManager.PlaySound(failSfx, Vector3.zero);
				
				yield break;
			}
			
			if(!failPanel.activeInHierarchy){
				pauseMenu.SetActive(false);
				
				// Standard and EAG use the star panel and Boss uses the boss panel. In any other
				// mode no panel opens, but the state is still set to Ended.
				if(GameControl.gameMode == _GameMode.Standard
				     || GameControl.gameMode == _GameMode.EAG
				   ){
					winPanel.SetActive(true);
					winPanel.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
					
					CaculateStars();
					
					//change text
					if(BigMapUI.lastSelectID == 15 ){
						winPanel.transform.Find("Parent/ContinueButton/Background").GetComponent<UISprite>().spriteName = "next2";
						winPanel.transform.Find("Parent/vicText").GetComponent<UISprite>().spriteName = "vicText2";
						winPanel.transform.Find("Parent/vicText").GetComponent<UISprite>().MakePixelPerfect();
					}
					
					//win cam
					WinCamera();
				}
				
				if(GameControl.gameMode == _GameMode.Boss){
					winBossPanel.SetActive(true);
					winBossPanel.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
					
					CaculateWinBossCount();

					//change text
					if( BigMapUI.lastSelectID == 15 ) {
						winBossPanel.transform.Find("Parent/ContinueButton/Background").GetComponent<UISprite>().spriteName = "next2";
					}
				}
				
				GameControl.gameState = _GameState.Ended;
				
				AudioManager.PlaySound(winSfx, Vector3.zero);
				
				SoundManager.StopMusic();
			}
			
			//show interstitial
			yield return new WaitForSeconds(0.6f);
			if( Random.Range(0,1.0f) < 0.7f )
				admob.Admob.Instance().showInterstitial();
		}
		else {
			if(winPanel.activeInHierarchy)
				yield break;
			
			failPanel.SetActive(true);
			GameControl.gameState = _GameState.Ended;
			
			failPanel.transform.Find("Parent").GetComponent<iTweenEvent>().Play();
			
			//remove button and spark
			if( (int)PlayerData._intance.currentLevel < 3) {
				failPanel.transform.Find("Parent/ShopButton").gameObject.SetActive(false);
				failPanel.transform.Find("Parent/Spark").gameObject.SetActive(false);
			}
			
			//camera fit
			WinCamera(false);
			
			AudioManager.PlaySound(failSfx, Vector3.zero);
			
			SoundManager.StopMusic();
		}
	}
	
	/// <summary>
	/// First unlocks the next level when the one just beaten equals currentLevel, capped at 15, and
	/// syncs lastLevel. Stars start at 1. Standard gives 2 stars for 11–17 remaining life and 3 for
	/// 18–20, so 15 life gives 2. Each levelStar entry is indexed 0 for normal, 1 for hard
	/// (LevelHardFactor above 1), 2 for EAG and 3 for the boss win count. Only a better star result
	/// overwrites the stored one.
	/// </summary>
	private void CaculateStars(){
		int stars = 1;
		
		bigStar.SetActive(true);
		killLabel.text 	= killNo.ToString();
		dieLabel.text 	= dieUnitNo.ToString();
		escapeLabel.text= escapeNo.ToString();
		
		//record level
		if(BigMapUI.lastSelectID == (int)PlayerData._intance.currentLevel){				
			if((int)PlayerData._intance.currentLevel < 15)
				PlayerData._intance.currentLevel++;
			
			PlayerData._intance.lastLevel = PlayerData._intance.currentLevel;
		}
		
		//Standard and EAG record star
		if(GameControl.gameMode == _GameMode.Standard){
			if(GameControl.GetPlayerLife() > 10 && GameControl.GetPlayerLife()<=17){
				starLeft.SetActive(true);
				stars = 2;
			}

			if(GameControl.GetPlayerLife() >= 18 && GameControl.GetPlayerLife()<=20){
				starLeft.SetActive(true);
				starRight.SetActive(true);
				stars = 3;
			}	

			int lvlHard = 0;
			if(LevelDetailUI.LevelHardFactor>1f)
				lvlHard = 1;
			
			int starCount = PlayerData._intance.levelStar[ "Level"+BigMapUI.lastSelectID ][lvlHard];
			if(stars>starCount){
				PlayerData._intance.levelStar[ "Level"+BigMapUI.lastSelectID ][lvlHard] = stars;
			}
			
			//spawned GEMS
			if(spawnedGems>0){
				winBonusPanel.SetActive(true);
				winBonusPanel.transform.Find("No").GetComponent<UILabel>().text = "x "+spawnedGems;
				
				PlayerData._intance.gems += spawnedGems;
			}
			
			// Recomputes spendable stars from the updated table and saves PlayerData, including
			// the gems and level progress changed above.
			CaculateRemainStars();
		}
		
		// EAG uses lower thresholds: 6–15 life gives 2 stars and 16–20 gives 3. It always writes
		// to slot 2.
		if(GameControl.gameMode == _GameMode.EAG){
			if(GameControl.GetPlayerLife() >= 6 && GameControl.GetPlayerLife()<=15){
				starLeft.SetActive(true);
				stars = 2;
			}

			if(GameControl.GetPlayerLife() >= 16 && GameControl.GetPlayerLife()<=20){
				starLeft.SetActive(true);
				starRight.SetActive(true);
				stars = 3;
			}
			
			int lvlHard = 2;
			
			int starCount = PlayerData._intance.levelStar[ "Level"+BigMapUI.lastSelectID ][lvlHard];
			if(stars>starCount){
				PlayerData._intance.levelStar[ "Level"+BigMapUI.lastSelectID ][lvlHard] = stars;
			}
			
			//spawned GEMS
			if(spawnedGems>0){
				winBonusPanel.SetActive(true);
				winBonusPanel.transform.Find("No").GetComponent<UILabel>().text = "x "+spawnedGems;
				
				PlayerData._intance.gems += spawnedGems;
			}
			
			CaculateRemainStars();
		}
	}
	
	/// <summary>
	/// Splits the real elapsed seconds into whole minutes and leftover seconds. For example, 135 s
	/// gives minTime 2.25, which becomes "2" + messageItems[26] + " 15 " + messageItems[27] + "!".
	/// Slot 3 of the level's levelStar entry counts boss wins. The win count is incremented,
	/// displayed and stored, then used to pick the reward before saving.
	/// </summary>
	private void CaculateWinBossCount(){
		float tDur = Time.realtimeSinceStartup - timeUsedBossMode;
		
		//minitues
		float minTime = tDur/60f;
		
		float seconds = minTime - (int)minTime;
		
		string timeStr = (int)minTime
			+ ScreenSkillManager._instance.messageItems[26] + " "
			+ (int)((seconds*60))
			+ " "+ ScreenSkillManager._instance.messageItems[27]+"!";
		
		timeCostLabel.text = timeStr;
		
		//Boss mode record win count
		int winCount = PlayerData._intance.levelStar[ "Level"+BigMapUI.lastSelectID ][3];
		winCount++;
		
		winCountLabel.text = winCount.ToString();
		PlayerData._intance.levelStar[ "Level"+BigMapUI.lastSelectID ][3] = winCount;
		
		CaculateBonus(winCount);
		
		PlayerData._intance.SavePlayerData();
	}
	
	/// <summary>
	/// Rewards are paid only when the new win count hits a milestone (1, 5, 15, 30, 45, 60, 75, 90,
	/// 200, plus 300 for levels 13–15). Levels fall into the groups 1–5, 6–12 and 13–15. Gems are
	/// credited at once, and bonusNo is the number displayed. Any other win count grants nothing.
	/// </summary>
	private void CaculateBonus(int wCount){
		string bonusType = string.Empty;
		int bonusNo = 0;
		
		switch(BigMapUI.lastSelectID) {
		case 1: 
		case 2: 
		case 3: 
		case 4: 
		case 5:
			switch(wCount) {
			case 1: PlayerData._intance.gems += 5; bonusType = "gem"; bonusNo = 5; break;
			case 5: PlayerData._intance.gems += 15; bonusType = "gem"; bonusNo = 15; break;
			case 15: PlayerData._intance.gems += 45; bonusType = "gem"; bonusNo = 50; break;
			case 30: PlayerData._intance.gems += 90; bonusType = "gem"; bonusNo = 100; break;
			case 45: PlayerData._intance.gems += 150; bonusType = "gem"; bonusNo = 180; break;
			case 60: PlayerData._intance.gems += 180; bonusType = "gem"; bonusNo = 270; break;
			case 75: PlayerData._intance.gems += 220; bonusType = "gem"; bonusNo = 350; break;
			case 90: PlayerData._intance.gems += 300; bonusType = "gem"; bonusNo = 500; break;
			case 200: PlayerData._intance.gems += 900; bonusType = "gem"; bonusNo = 1000; break;
			default: break;
			}
			break;
		case 6: 
		case 7: 
		case 8: 
		case 9 :
		case 10:
		case 11:
		case 12:
			switch(wCount) {
			case 1: PlayerData._intance.gems += 5; bonusType = "gem"; bonusNo = 5; break;
			case 5: PlayerData._intance.gems += 15; bonusType = "gem"; bonusNo = 15; break;
			case 15: PlayerData._intance.gems += 50; bonusType = "gem"; bonusNo = 50; break;
			case 30: PlayerData._intance.gems += 90; bonusType = "gem"; bonusNo = 100; break;
			case 45: PlayerData._intance.gems += 160; bonusType = "gem"; bonusNo = 180; break;
			case 60: PlayerData._intance.gems += 200; bonusType = "gem"; bonusNo = 270; break;
			case 75: PlayerData._intance.gems += 300; bonusType = "gem"; bonusNo = 350; break;
			case 90: PlayerData._intance.gems += 400; bonusType = "gem"; bonusNo = 500; break;
			case 200: PlayerData._intance.gems += 1000; bonusType = "gem"; bonusNo = 1000; break;
			default: break;
			}
			break;
		case 13:
		case 14:
		case 15:
			switch(wCount) {
			case 1: PlayerData._intance.gems += 5; bonusType = "gem"; bonusNo = 5; break;
			case 5: PlayerData._intance.gems += 15; bonusType = "gem"; bonusNo = 15; break;
			case 15: PlayerData._intance.gems += 50; bonusType = "gem"; bonusNo = 50; break;
			case 30: PlayerData._intance.gems += 100; bonusType = "gem"; bonusNo = 100; break;
			case 45: PlayerData._intance.gems += 180; bonusType = "gem"; bonusNo = 180; break;
			case 60: PlayerData._intance.gems += 270; bonusType = "gem"; bonusNo = 270; break;
			case 75: PlayerData._intance.gems += 350; bonusType = "gem"; bonusNo = 350; break;
			case 90: PlayerData._intance.gems += 500; bonusType = "gem"; bonusNo = 500; break;
			case 200: PlayerData._intance.gems += 1000; bonusType = "gem"; bonusNo = 1000; break;
			case 300: PlayerData._intance.gems += 3000; bonusType = "gem"; bonusNo = 3000; break;
			default: break;
			}
			break;
		default:
			break;
		}

		//spawned GEMS
		if(spawnedGems>0){
			bonusType = "gem";
			bonusNo += spawnedGems;
		}
		
		// bonusType doubles as the name of the child object to reveal; empty means no reward to
		// display.
		if(bonusType != string.Empty) {
			winBossBonusPanel.SetActive(true);
			winBossBonusPanel.transform.Find(bonusType).gameObject.SetActive(true);
			winBossBonusPanel.transform.Find("No").gameObject.SetActive(true);
			winBossBonusPanel.transform.Find("No").GetComponent<UILabel>().text = "x "+bonusNo.ToString();
		}
	}
	
	/// <summary>
	/// Earned stars are the best of the first three slots (normal, hard, EAG) summed over levels
	/// 1–15; slot 3 holds a win count and is excluded. Spent stars add cost[0] through
	/// cost[level-1] for every technic entry, so a level-2 upgrade with costs {1,2,...} spends 3.
	/// The difference is stored as remainStars and saved.
	/// </summary>
	private void CaculateRemainStars(){
		int gettedStars = 0; 
		
		for(int i=1; i <= 15; i++) {
			ObscuredInt[] _lvlStars = PlayerData._intance.levelStar[ "Level"+i ];
			gettedStars += Mathf.Max( new int[]{ _lvlStars[0], _lvlStars[1], _lvlStars[2] } );
		}
		
		int needStars 	 = 0;
		TechnicAttr attrA = PlayerData._intance.technic["jianta"];
		TechnicAttr attrB = PlayerData._intance.technic["pao"];
		TechnicAttr attrC = PlayerData._intance.technic["mofata"];
		TechnicAttr attrD = PlayerData._intance.technic["bingying"];
				
		foreach(KeyValuePair<string, TechnicAttr> kVP in PlayerData._intance.technic){
			if( (int)kVP.Value.level>0){
				for(int i=0; i < (int)kVP.Value.level; i++){
					needStars += kVP.Value.cost[i];
				}
			}
		}
		
		PlayerData._intance.remainStars = gettedStars-needStars;
		
		PlayerData._intance.SavePlayerData();
	}
	
	void OnDisable() {
		GameControl.onGameOverE -= GameOverUI;
	}
	
	//Boss Kill Show
	private void ShowBossBonus() {
		if(GameControl.gameMode != _GameMode.Boss)
			return;
		
		speedBt.SetActive(false);
		
		if(BigMapUI.lastSelectID >= 1 && BigMapUI.lastSelectID < 6 ) {
			showBonus[0].SetActive(true);
		}
		if(BigMapUI.lastSelectID >= 6 && BigMapUI.lastSelectID <= 12 ) {
			showBonus[1].SetActive(true);
		}
		if(BigMapUI.lastSelectID >= 13 && BigMapUI.lastSelectID <= 15 ) {
			showBonus[2].SetActive(true);
		}
	}
	
	/// <summary>
	/// Plays the Kill child's "move" and "moveout" tweens and writes the kill count into its label.
	/// </summary>
	public void ShowBossKill(int count){
		bossKill.SetActive(true);
		iTweenEvent.GetEvent(bossKill.transform.Find("Kill").gameObject, "move").Play();
		iTweenEvent.GetEvent(bossKill.transform.Find("Kill").gameObject, "moveout").Play();
		bossKill.transform.Find("Kill/No").gameObject.SetActive(true);
		bossKill.transform.Find("Kill/No").GetComponent<UILabel>().text = count.ToString();
	}
	
	public void ShowBoss(){
		bossShow.SetActive(true);
		iTweenEvent.GetEvent(bossShow.transform.Find("Show").gameObject, "move").Play();
		iTweenEvent.GetEvent(bossShow.transform.Find("Show").gameObject, "moveout").Play();
	}
	
	/// <summary>
	/// Clears the selection on every spawn button and hides its bg and Label children; each button
	/// needs a SpawnButton component.
	/// </summary>
	private void HideAllSpawnBtLabel() {
		foreach(GameObject bt in SpawnManager.spawnManager.AllSpawnButton){
			bt.GetComponent<SpawnButton>().selected = false;
			bt.transform.Find("bg").gameObject.SetActive(false);
			bt.transform.Find("Label").gameObject.SetActive(false);
		}
	}

	//show save data legal or not
	public void ShowLegalSave() {
		// The warning panel is active exactly when PlayerData flags the save as illegal.
		legalSave.SetActive( PlayerData.illegalSave );
	}
	
	//Door Show
	public void ShowCross(Vector3 pos) {
		// Activates the shared marker and points it at the given world position; ShowArrow does
		// the same for the arrow.
		globalCross.gameObject.SetActive(true);
		globalCross.ResetTarget(pos);
	}
	
	public void ShowArrow(Vector3 pos) {
		globalArrow.gameObject.SetActive(true);
		globalArrow.ResetTarget(pos);
	}
	
	/// <summary>
	/// Locks touch input and reframes the camera: CamCenter goes to (0,0,10) at distance 50 with
	/// pitch held at 25. Only on a win do heroes among the Ally-tagged objects play their score
	/// animation.
	/// </summary>
	void WinCamera(bool win = true) {
		Camera.main.GetComponent<TouchCamera>().CanTouch = false;
		
		//Camera CamCenter
		GameObject.FindGameObjectWithTag("CamCenter").transform.position = new Vector3(0,0,10);
		Camera.main.GetComponent<MouseOrbit>().SetCameraDis(50);
		Camera.main.GetComponent<MouseOrbit>().ClampCamera();
		Camera.main.GetComponent<MouseOrbit>().yMinLimit = 25;
		Camera.main.GetComponent<MouseOrbit>().y = 25;
		
		//hero win
		if(win) {
			int i = 0;
			foreach(GameObject go in GameObject.FindGameObjectsWithTag("Ally")){
				UnitHero hero = go.GetComponent<UnitHero>();
				
				if(hero!=null){
					hero.PlayScore();
				}
					
				i++;
			}
		}
	}
	
	/// <summary>
	/// Checkbox callback where checked means sound on. The preference stores 0 for on and 1 for
	/// muted, and the mute is applied to both SoundManager and AudioManager's SFX volume.
	/// </summary>
	private void OnActivateSFX(bool check){
		globalMuteSFX = !check;
		
		if(check)
			PlayerPrefs.SetInt("_DA_SFX_", 0);
		else
			PlayerPrefs.SetInt("_DA_SFX_", 1);
		
		SoundManager.MuteSFX(globalMuteSFX);
		
		if(globalMuteSFX)
			AudioManager.SetSFXVolume(0);
		else
			AudioManager.SetSFXVolume(1);
	}
	
	/// <summary>
	/// Same storage convention as OnActivateSFX, but only SoundManager's music is muted.
	/// </summary>
	private void OnActivateBGM(bool check){
		globalMuteBGM = !check;
		
		if(check)
			PlayerPrefs.SetInt("_DA_BGM_", 0);
		else
			PlayerPrefs.SetInt("_DA_BGM_", 1);
		
		SoundManager.MuteMusic(globalMuteBGM);
	}
	
	void OnApplicationFocus(bool focus){
		if(Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer	
		)
			return;
	}
	
	void OnApplicationPause(bool pauseStatus){
		if(Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer	
		)
			return;
	}
	
	private void HideAd(){
		DA_AdMob.HideAd();
	}
}
