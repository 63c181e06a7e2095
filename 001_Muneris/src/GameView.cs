/*
 * Drives the in-game HUD. It shows coin, level, experience and popularity figures, slides panels
 * in and out through TweenController using fixed slots of tweenElement, and handles button presses
 * in onGameViewBtnClicked. A single live instance is kept in _Instance so static helpers can reach
 * it from other systems. On Start it reads the tutorial step and, while the step is 15 or below,
 * polls createTutor every second to lock buttons, place the tutorial marker and advance timed
 * steps. A staff-sleeping event drives the notification icon. Its state is remembered and
 * re-applied when the bottom panel slides back in.
 */
using UnityEngine;
using System.Collections;

public class GameView : MonoBehaviour {
	/// <summary>
	/// Set by Awake on the surviving instance. The static methods below dereference it, so they
	/// need a GameView in the scene.
	/// </summary>
	private static GameView _Instance;

	/// <summary>
	/// Tween slots used by index: 0 top panel, 1 bottom panel, 2 VIP OK button, 3 VIP name, 4 VIP
	/// alert, 5 photo mode panel, 6 and 7 photo frames, 8 home button, 9 neighbour sandclock, 10
	/// neighbour button. The array therefore needs at least eleven entries.
	/// </summary>
	public TweenElement[] tweenElement;

	public TextMesh tm_basicCoins;
	public TextMesh tm_premiumCoins;
	public TextMesh tm_exp;
	public TextMesh tm_lv;
	public TextMesh tm_popularity;
	public RotateAuto gui3d_neighbourSandclock;

	/// <summary>
	/// Its x scale is set to the 0 to 1 fill fraction by updateLvExpBar.
	/// </summary>
	public GameObject expBar_percentage;
	
	public GameObject statsDisplay;
	
	public GameObject photoTopFrame;
	public GameObject photoBotFrame;

	public GameObject notificationIcon;

	public FunctionalItemPanel functionalItemPanel;
	public GameObject bottomBtnDisplay;
	public GameObject staffBtn;
	public GameObject createBtn;
	public GameObject functionalPanelBtn;
	public GameObject neighbourBtn;
	public GameObject newsBtn;
	public GameObject photoBtn;
	public GameObject questBtn;
	public GameObject homeBtn;

	public Renderer btn_design;
	public Renderer btn_news;

	/// <summary>
	/// Remembers whether sleeping staff exist, so showBottomGamePanel can restore the icon after an
	/// animated show.
	/// </summary>
	private bool _isNotificationing = false;
	/// <summary>
	/// Keeps the step 13 or 14 timer coroutine from starting again on each one-second poll. It is
	/// cleared when that coroutine ends.
	/// </summary>
	private bool _isInTutorStep = false; 	
	
	/// <summary>
	/// Updated by showTopNormalPanel and showBottomGamePanel. The bottom flag gates the design and
	/// news buttons.
	/// </summary>
	public bool isTopNormalPanelOn = true;
	public bool isBottomNormalPanelOn = true;

	/// <summary>
	/// Marker prefabs chosen per tutorial step in createTutorBtn: A for 7, B for 13, C for 14, D
	/// for 15. tutorBtnSlot holds the one live instance.
	/// </summary>
	public GameObject tutorBtnA;
	public GameObject tutorBtnSlot;
	public GameObject tutorBtnB;
	public GameObject tutorBtnC;
	public GameObject tutorBtnD;

	/// <summary>
	/// Seconds the tutorStep coroutine waits before marking step 13 or 14 finished.
	/// </summary>
	public float tutorStepWait = 3f;

	private void Awake () {
		// The count includes this object. A second GameView therefore destroys itself before
		// registering listeners or replacing _Instance.
		if(FindObjectsOfType(typeof(GameView)).Length > 1){
			Debug.LogWarning("More than 1 GameView");
			DestroyImmediate(gameObject);
			return;
		}

		_Instance = this;
		
		addListener();
	}

	// Use this for initialization
	private void Start () {
		checkNeedCreateTutor();

		checkDisableCam();
	}

	private void OnDestroy(){
		removeListerenr();
	}

	// ------------------------------------------------------

	private void addListener(){
		// Paired with removeListerenr in OnDestroy, so the static event stops calling this view
		// once it is destroyed.
		StaffManager.OnHaveStaffSleeping += onHaveStaffSleeping;
	}

	private void removeListerenr(){
		StaffManager.OnHaveStaffSleeping -= onHaveStaffSleeping;
	}
	
	// --------------

	private void onHaveStaffSleeping(int sleepingStaff){
		// Visiting players never get the sleeping-staff icon.
		if (!GameData.IsHostPlayer) {
			return;
		}
	
		enableNotification(sleepingStaff > 0);
		_isNotificationing = (sleepingStaff > 0);
	}

	/// <summary>
	/// Navigation buttons stay hidden while any tutorial remains unfinished.
	/// </summary>
	public void checkDisableCam () {
		if (!TutorSystem.FinishedAllTutor()) {
			ShowNavigationPanel(false);
		}
	}

	/// <summary>
	/// Restores the tutorial flow on scene start. A saved step of 8 or 16 is rolled back one step
	/// and re-read, so 16 becomes 15 and polling starts. Otherwise, once step 11 is finished, step
	/// 12 asks GameController to advance, and steps 13 and 14 move the camera to the staff after
	/// one second.
	/// </summary>
	public void checkNeedCreateTutor () {
		int tutorStep = TutorSystem.checkCurrentTutorStep();
		
		if (tutorStep == 8 || tutorStep == 16) {
			TutorSystem.BackToTutorStep(tutorStep - 1);
			tutorStep = TutorSystem.checkCurrentTutorStep();
		} else if (TutorSystem.CheckTutorFinish(11)) {
			if (tutorStep == 12) {
				GameController.GetInstance().StartCoroutine("toNextTutor", 1);
			} else if (tutorStep == 13) {
				StartCoroutine("moveCamToStaff", 1);
			} else if (tutorStep == 14) {
				StartCoroutine("moveCamToStaff", 1);
			}
		}
		
		// Steps up to 15 start polling createTutor once per second after a one-second delay. Later
		// steps only remove any leftover marker.
		if (tutorStep <= 15) {
			InvokeRepeating("createTutor", 1.0f, 1.0f);
		} else if (tutorBtnSlot != null){
			Destroy(tutorBtnSlot);
		}
	}
	
	/// <summary>
	/// Polled once per second while the tutorial runs, and re-reads the step each time. Above 15 it
	/// unlocks all bottom buttons and CancelInvoke stops the polling, though the rest of this call
	/// still runs. At 7 or 15 only the staff button is usable. At any other step below 15 every
	/// listed button is locked.
	/// </summary>
	public void createTutor () {
		int tutorStep = TutorSystem.checkCurrentTutorStep();

		if (tutorStep > 15) {
			enableBtn(staffBtn, true);
			enableBtn(createBtn, true);
			enableBtn(newsBtn, true);
			enableBtn(functionalPanelBtn, true);
			enableBtn(questBtn, true);
			enableBtn(neighbourBtn, true);
			enableBtn(photoBtn, true);
			CancelInvoke();
		} else if (tutorStep == 7 || tutorStep == 15) {
			enableBtn(staffBtn, true);
			enableBtn(createBtn, false);
		} else if (tutorStep < 15) {
			enableBtn(staffBtn, false);
			enableBtn(createBtn, false);
			enableBtn(newsBtn, false);
			enableBtn(functionalPanelBtn, false);
			enableBtn(neighbourBtn, false);
			enableBtn(questBtn, false);
			enableBtn(photoBtn, false);
		}

		// Above 17, and at 16 or 17 through the else branch, the marker is removed and touch is
		// restored. Steps 7, 13, 14 and 15 pin the marker to the staff button and block world
		// touch.
		if (tutorStep > 17) {
			if (tutorBtnSlot != null){
				Destroy(tutorBtnSlot);
			}
			GameController.EnableTouchInteraction(true);
		} else if (tutorStep == 7 || tutorStep == 13 || tutorStep == 14 || tutorStep == 15) {
			createTutorBtn(staffBtn);
			if (tutorStep == 13) {
				// Without the flag the timed finish would restart on every poll of this method.
				if (!_isInTutorStep) {
					StartCoroutine("tutorStep", 13);
					_isInTutorStep = true;
				}
			} else if (tutorStep == 14) {
				// Each poll at step 14 marks waiter0 as done working now and resting until
				// recoverNeedSec seconds from now.
				StaffManager.StaffSaveDatas["waiter0"].workFinishTime = System.DateTime.Now;
				StaffManager.StaffSaveDatas["waiter0"].restFinishTime = TimeManager.GetTargetDateTime(StaffManager.StaffDatasMap["waiter0"].recoverNeedSec);
				if (!_isInTutorStep) {
					StartCoroutine("tutorStep", 14);
					_isInTutorStep = true;
				}
			}
			GameController.EnableTouchInteraction(false);
		} else {
			if (tutorBtnSlot != null){
				Destroy(tutorBtnSlot);
			}
			GameController.EnableTouchInteraction(true);
		}

		// For a visiting player the neighbour button is re-enabled after any lock above.
		if (!GameData.IsHostPlayer) {
			enableBtn(neighbourBtn, true);
		}
	}
	
	/// <summary>
	/// Does nothing while a marker exists, so repeated polls keep a single instance. Callers here
	/// use it only at steps 7, 13, 14 and 15, each of which maps to a prefab. The copy is tagged
	/// with the current step and placed on the target button as its child.
	/// </summary>
	public void createTutorBtn(GameObject go)
	{
		if (tutorBtnSlot == null) {
			GameObject tutorBtn = null;
			int tutorStep = TutorSystem.checkCurrentTutorStep();
			if (tutorStep == 7) {
				tutorBtn = tutorBtnA;
			} else if (tutorStep == 13) {
				tutorBtn = tutorBtnB;
			} else if (tutorStep == 14) {
				tutorBtn = tutorBtnC;
			} else if (tutorStep == 15) {
				tutorBtn = tutorBtnD;
			}
			
			tutorBtnSlot = Instantiate(tutorBtn) as GameObject;
			TutorIcon tmpTutorIcon = tutorBtnSlot.GetComponentInChildren<TutorIcon>();
			tmpTutorIcon.step = TutorSystem.checkCurrentTutorStep();
			tutorBtnSlot.transform.parent = go.transform;
			tutorBtnSlot.transform.position = go.transform.position;
		}
	}
	
	/// <summary>
	/// Started by name from checkNeedCreateTutor. It waits waitTime seconds before GameController
	/// moves the camera.
	/// </summary>
	public IEnumerator moveCamToStaff(int waitTime) {
		yield return new WaitForSeconds(waitTime);
		GameController.moveCamToTutorStaff();
	}
	
	/// <summary>
	/// Expects both a Renderer and a BoxCollider on go. Enabled buttons get full alpha and an
	/// active collider. Disabled ones are drawn at 0.4 alpha and stop receiving touches. Reading
	/// material gives the object its own material copy, so other objects sharing the material keep
	/// their colour.
	/// </summary>
	public void enableBtn(GameObject go, bool b){
		Renderer r = go.GetComponent<Renderer>();
		BoxCollider bc = go.GetComponent<BoxCollider>();
		if (b){
			r.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
			bc.enabled = true;
		} else {
			r.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
			bc.enabled = false;
		}
	}

	/// <summary>
	/// Waits tutorStepWait seconds, finishes the step, then clears _isInTutorStep so the next
	/// step's coroutine can start.
	/// </summary>
	public IEnumerator tutorStep(int step){
		yield return new WaitForSeconds(tutorStepWait);
		finishTutor(step);
		_isInTutorStep = false;
	}

	public void finishTutor(int step){
		if (tutorBtnSlot != null){
			// Immediate destruction leaves tutorBtnSlot null at once, so the next createTutor poll
			// can place the next step's marker.
			DestroyImmediate(tutorBtnSlot);
		}
		TutorSystem.FinishedTutorStep(step);
	}
	
	public static void UpdateExpandAreaBtn () {
		// The expand-area button stays while the store has fewer rows than the inventory maximum.
		if (Store.CurrentStore.storeData.numRow < InventorySystem.MaxmiumRows) {
			ExpendAreaIcon_Controller.createBtn();
		} else {
			ExpendAreaIcon_Controller.deleteBtn();
		}
	}

	public void updateStats () {
		tm_basicCoins.text = GameData.CurrentPlayerData.basicCoins.ToString();
		tm_premiumCoins.text = GameData.CurrentPlayerData.premiumCoins.ToString();
		tm_lv.text = updateLvText ();
		tm_exp.text = updateExpText ();
		if (Store.CurrentStore.storeData != null){
			// Popularity is floored, so 12.9 shows as 12. The field is left unchanged when no
			// store data is loaded.
			tm_popularity.text = ((int)Mathf.Floor(Store.CurrentStore.storeData.popularity)).ToString();
		}

		updateLvExpBar();
	}
	
	public string updateLvText () {
		string res = string.Empty;
		// Levels at or above the number of level entries show Max.
		if (GameData.CurrentPlayerData.playerLevel < GameData.LevelExpRequestDatas.Count) {
			res = GameData.CurrentPlayerData.playerLevel.ToString();	
		} else {
			res = "Max";	
		}
		return res;
	}
	
	public string updateExpText () {
		string res = string.Empty;

		int nextLv = GameData.CurrentPlayerData.playerLevel + 1;

		if (nextLv > GameData.LevelExpRequestDatas.Count) {
			nextLv = GameData.LevelExpRequestDatas.Count;
		}
		res = GameData.CurrentPlayerData.playerExp.ToString();

		return res;
	}

	/// <summary>
	/// Fills the bar by the share of experience earned within the current level. When currentLv + 1
	/// exceeds the level entry count, the bar is shown full instead.
	/// </summary>
	public void updateLvExpBar () {
		int currentLv = GameData.CurrentPlayerData.playerLevel;
		
		int currentExp = GameData.CurrentPlayerData.playerExp;
		int currentLvMinExp = GameData.LevelExpRequestDatas[currentLv].expNeed;

		int nextLvMinExp = currentLv + 1;
		bool isMaxLv = false;
		if (nextLvMinExp > GameData.LevelExpRequestDatas.Count) {
			nextLvMinExp = GameData.LevelExpRequestDatas.Count;
			isMaxLv = true;
		}

		int nextLvMinExpNeed = GameData.LevelExpRequestDatas[nextLvMinExp].expNeed;
		int expDiffBetweenCurrentLvAndNextlv = nextLvMinExpNeed - currentLvMinExp;

		float barPercent = 0f; 
		if (!isMaxLv) {
			// The expression reduces to (currentExp - current need) / (next need - current need).
			// With needs 100 and 300 and 200 experience: (200 - (300 - 200)) / 200 = 0.5. The
			// result is clamped to 0..1.
			barPercent = Mathf.Clamp((expDiffBetweenCurrentLvAndNextlv - (nextLvMinExpNeed - currentExp)) / (float)expDiffBetweenCurrentLvAndNextlv, 0f, 1f);
		} else {
			barPercent = 1f;
		}

		expBar_percentage.transform.localScale = new Vector3(barPercent, 1f, 1f);
	}

	/// <summary>
	/// Dims or brightens both the design and news buttons with the same alpha rule as enableBtn,
	/// but leaves their colliders untouched.
	/// </summary>
	public void substantiateDesignButton (bool b) {
		if(btn_design == null){
			Debug.Log("Null Design Button");
		}
		if(btn_news == null){
			Debug.Log("Null News Button");
		}
		
		if(b){
			btn_design.material.color = new Color(0.5f,0.5f,0.5f, 1f);
			btn_news.material.color = new Color(0.5f,0.5f,0.5f,1f);
		} else {
			btn_design.material.color = new Color(0.5f,0.5f,0.5f, 0.4f);
			btn_news.material.color = new Color(0.5f,0.5f,0.5f,0.4f);
		}
	}
	
	public static void substantiateNewsButton (bool b) {
		if(b){
			_Instance.btn_news.material.color = new Color(0.5f,0.5f,0.5f, 1f);
		} else {
			_Instance.btn_news.material.color = new Color(0.5f,0.5f,0.5f,0.4f);
		}
	}

	//Button Event callback
	public void onGameViewBtnClicked (GameViewBtnType gvbt) {

		// Every press is logged as an analytics event with its button type before it is
		// dispatched.
		FlurryController.LogEvent("Clicked Button", "Button Type", gvbt.ToString());

		switch (gvbt) {
			case GameViewBtnType.DesignMenu:

			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);

			// Design mode opens only after all store props exist and while the bottom panel is up.
			if (GameController.GetInstance().store.areAllPropsGenerated && isBottomNormalPanelOn) {
				if (VIPSystem.CurrentVIPDatasInEffect.Count > 0) {
					// With a VIP in effect the player must confirm first. The yes action opens the
					// market inventory, and the no choice has no callback.
					GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, "Confirm to kick away VIP to enter design mode?", string.Empty, InventorySystem.OpenMarketInventory, null);
				} else {
					InventorySystem.OpenMarketInventory();
				}
			}
			break;
			
			case GameViewBtnType.MainMenu:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			AudioController.PlayOneShot(AudioController.DIALOG_PAGECHANGE);
			MainMenuController.InitMainMenuPage();
			break;
			
			case GameViewBtnType.VIP_OK:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			Store.CurrentStore.vipSystem.disableVIPSetting();
			break;
			
			case GameViewBtnType.StaffMenu:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			AudioController.PlayOneShot(AudioController.DIALOG_PAGECHANGE);
			StaffBookController.initStaffBook();
			break;
			
			case GameViewBtnType.ToTakePhotoMode:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			if (TutorSystem.FinishedAllTutor()) {
				toPhotoMode(true);
			}
			break;
			
			case GameViewBtnType.News:

			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);

			if (GameController.GetInstance().store.areAllPropsGenerated && isBottomNormalPanelOn) {
				if (TutorSystem.FinishedAllTutor()) {
					GameController.ShowManagePanel(GameDialogPanelType.NewsDialog);
					NewsSystem.initNewsPage();
				} else {
					// During the tutorial a press only dims the news button.
					btn_news.material.color = new Color(0.5f, 0.5f, 0.5f, 0.4f);
				}
			}
			break;
			
			case GameViewBtnType.VisitNeighbour:
			if (TutorSystem.FinishedAllTutor()) {
				GameController.VisitNeighbourStore();
			}
			break;

			case GameViewBtnType.BackHome:
			if (TutorSystem.FinishedAllTutor()) {
				GameController.ReloadStore();
			}
			break;
		
			case GameViewBtnType.ToggleFunctionalItemPanel:
			if (TutorSystem.FinishedAllTutor()) {
				functionalItemPanel.togglePanel();
			}
			break;
			
			// Quest opens without a tutorial check or a click sound.
			case GameViewBtnType.Quest:
			QuestDialogViewController.OpenQuest();
			break;
			
			default:
			break;
		}
	}

	/// <summary>
	/// Switches GameController into or out of photo mode, then swaps panels. Normal panels are left
	/// alone while the VIP view is on. The home button and sandclock are hidden either way, and the
	/// neighbour button shows only outside photo mode.
	/// </summary>
	private void toPhotoMode (bool isToPhotoMode) {
		GameController.ToPhotoMode(isToPhotoMode);

		if (!VIPSystem.IsVIPViewOn) {
			showNormalGamePanels(!isToPhotoMode);
		}
		showPhotoModePanel(isToPhotoMode);
		showPhotoFrame(isToPhotoMode);
		showHomeBtn(false);
		showNeighbourSandclock(false);
		showNeigbourBtn(!isToPhotoMode);
	}
	
	public static void ClosePhotoMode () {
		_Instance.toPhotoMode(false);
	}
	
	/// <summary>
	/// Shows or hides the normal panels without animation. Order matters: showNormalGamePanels
	/// forces the home button off, so the home button is set afterwards and appears when the panels
	/// are hidden.
	/// </summary>
	public static void ShowHostPlayerGamePanel(bool isOn){
		_Instance.showNormalGamePanels(isOn, true);
		_Instance.showHomeBtn(!isOn);
		_Instance.showNeighbourSandclock(false);
		_Instance.showNeigbourBtn(true);
	}

	public static void EnableHomeBtn(bool b){
		// Only the collider changes, so with b false the button stays visible but ignores touches.
		_Instance.homeBtn.collider.enabled = b;
	}
    
    // --------------------------------------------------------------
	
	public void showNormalGamePanels(bool isOn){
		showNormalGamePanels(isOn, false);
		showHomeBtn(false);
		showNeighbourSandclock(false);
		showNeigbourBtn(true);
	}

	/// <summary>
	/// Moves both panels, then hides the home button and sandclock and shows the neighbour button.
	/// Callers wanting another state must set it after this call.
	/// </summary>
	public void showNormalGamePanels (bool isOn, bool isImmediately) {
		showTopNormalPanel(isOn, isImmediately);
		showBottomGamePanel(isOn, isImmediately);
		showHomeBtn(false);
		showNeighbourSandclock(false);
		showNeigbourBtn(true);
	}
	
	/// <summary>
	/// Showing the navigation buttons also hides the free-camera group. Hiding them leaves that
	/// group as it is.
	/// </summary>
	public static void ShowNavigationPanel(bool isOn) {
		NavigationPanelController.ShowNavigationBtns(isOn, true);
		
		// Turn off free cam
		if (isOn == true) {
			ShowNavigationFreeCam(false);
		}
	}

	public static void ShowNavigationFreeCam(bool isOn){
		NavigationPanelController.ShowFreeCamBtnsGroup(isOn);
	}

	/// <summary>
	/// Used around a photo shot. True restores navigation only once all tutorials are done, hides
	/// the free-camera group unless it was active before the shot, and shows the photo panel
	/// instantly. False hides navigation and the photo panel instantly.
	/// </summary>
	public static void TakePhotoHidePanel(bool isOn) {
		if (isOn) {
			if (TutorSystem.FinishedAllTutor()) {
				ShowNavigationPanel(true);
			}
			if (!PhotoTakingAndUploadSystem.GetInstance().isFreeCamPanelActiveBeforePhotoShot) {
				ShowNavigationFreeCam(false);	
			}
			TweenController.NoTweenMovementDispaly(_Instance.tweenElement[5], TweenType.ActiveDisplay);
		} else {
			ShowNavigationPanel(false);
			TweenController.NoTweenMovementDispaly(_Instance.tweenElement[5], TweenType.DeactiveDisplay);
		}
	}
	
	private void showPhotoFrame(bool isOn){
		// The frames are switched active together with their children and tweened through slots 6
		// and 7.
		photoTopFrame.SetActiveRecursively(isOn);
		photoBotFrame.SetActiveRecursively(isOn);
		if (isOn) {
			TweenController.TweenMovement(tweenElement[6], TweenType.MoveDisplay);
			TweenController.TweenMovement(tweenElement[7], TweenType.MoveDisplay);
		} else {
			TweenController.TweenMovement(tweenElement[6], TweenType.MoveHide);
			TweenController.TweenMovement(tweenElement[7], TweenType.MoveHide);
		}
	}
	
	private void showPhotoModePanel (bool isOn) {
		if (isOn) {
			TweenController.TweenMovement(tweenElement[5], TweenType.MoveDisplay);
		} else {
			TweenController.TweenMovement(tweenElement[5], TweenType.MoveHide);
		}
	}
	
	private void showTopNormalPanel (bool isOn, bool isImmediately) {
		isTopNormalPanelOn = isOn;
		if (isOn) {
			if (isImmediately) {
				TweenController.NoTweenMovementDispaly(tweenElement[0], TweenType.ActiveDisplay);
			} else {
				TweenController.TweenMovement(tweenElement[0], TweenType.MoveDisplay);
			}
		} else {
			if (isImmediately) {
				TweenController.NoTweenMovementDispaly(tweenElement[0], TweenType.DeactiveDisplay);
			} else {
				TweenController.TweenMovement(tweenElement[0], TweenType.MoveHide);
			}
		}
	}
	
	private void showBottomGamePanel (bool isOn, bool isImmediately) {
		// Set before tweening, so the design and news checks see the new state at once.
		isBottomNormalPanelOn = isOn;
		if (isOn) {
			if (isImmediately) {
				TweenController.NoTweenMovementDispaly(tweenElement[1], TweenType.ActiveDisplay);
			} else {
				TweenController.TweenMovement(tweenElement[1], TweenType.MoveDisplay);
				// Only the animated show re-applies the remembered notification state.
				enableNotification(_isNotificationing);
			}
		} else {
			if (isImmediately) {
				TweenController.NoTweenMovementDispaly(tweenElement[1], TweenType.DeactiveDisplay);
			} else {
				TweenController.TweenMovement(tweenElement[1], TweenType.MoveHide);
			}
		}

		// The functional item panel is disabled on every show or hide.
		functionalItemPanel.enable(false);
	}
	
	// -------------------------------------------------------------- 

	public void showVIPName (bool isOn) {
		// The VIP elements on slots 2 to 4 scale in and out rather than sliding.
		if (isOn) {
			TweenController.TweenMovement(tweenElement[3], TweenType.ScaleDisplay);
		} else {
			TweenController.TweenMovement(tweenElement[3], TweenType.ScaleHide);
		}
	}
	
	public void showVIPOKBtn (bool isOn) {
		if (isOn) {
			TweenController.TweenMovement(tweenElement[2], TweenType.ScaleDisplay);
		} else {
			TweenController.TweenMovement(tweenElement[2], TweenType.ScaleHide);
		}
	}
	
	public void showVIPTAlert (bool isOn) {
		if (isOn) {
			TweenController.TweenMovement(tweenElement[4], TweenType.ScaleDisplay);
		} else {
			TweenController.TweenMovement(tweenElement[4], TweenType.ScaleHide);
		}
	}

	public void showNeigbourBtn (bool isOn) {
		// The neighbour, home and sandclock slots switch instantly without a tween.
		if (isOn) {
			TweenController.NoTweenMovementDispaly(tweenElement[10], TweenType.ActiveDisplay);
		} else {
			TweenController.NoTweenMovementDispaly(tweenElement[10], TweenType.DeactiveDisplay);
		}
	}
	
	public void showHomeBtn (bool isOn) {
		if (isOn) {
			TweenController.NoTweenMovementDispaly(tweenElement[8], TweenType.ActiveDisplay);
		} else {
			TweenController.NoTweenMovementDispaly(tweenElement[8], TweenType.DeactiveDisplay);
		}
	}

	public void showNeighbourSandclock (bool isOn) {
		if (isOn) {
			TweenController.NoTweenMovementDispaly(tweenElement[9], TweenType.ActiveDisplay);
		} else {
			TweenController.NoTweenMovementDispaly(tweenElement[9], TweenType.DeactiveDisplay);
		}
	}

	public void showNeighbourBtnSandclock (bool isOn) {
		showNeighbourSandclock(isOn);
		// Also passes the flag to the sandclock's RotateAuto component.
		gui3d_neighbourSandclock.enable(isOn);
	}

	public void enableNotification (bool isOn){
		if (isOn) {
			notificationIcon.SetActiveRecursively(true);
		} else {
			notificationIcon.SetActiveRecursively(false);
		}
	}
}
