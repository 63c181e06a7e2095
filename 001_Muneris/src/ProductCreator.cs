/*
 * Runs one product from choice to serving on an appliance. On an empty creator, a second tap (host
 * only) opens the product book; picking a product spends its basic-coin fee, attaches a hidden
 * ProductLifeCycle and starts the progress bar. Each bar fill either reveals that product or
 * advances its cycle, and the cycle's state events update the notes, finish tutorial steps and, on
 * Served, move the food to a counter. Manage panels, registered per state in a static map, act on
 * ProductSystem.CurrentSelectedProductCreator. Tutorial icons follow TutorSystem's current step,
 * which is rechecked every second.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProductCreator : ActionFacility {
	/// <summary>
	/// Premium-coin prices used by instantFinishProductCreation and recoverVoidedProduct.
	/// </summary>
	public static int InstantFinishProductCreationFee = 5;
	public static int RecoverVoidedProductFee = 5;
	
	public Transform p_productStateChangeEffect;
	
	public ProductProgressBar p_productProgressBar;
	/// <summary>
	/// Made once by enableProgressBar and reused for every later fill.
	/// </summary>
	ProductProgressBar _productProgressBar;
	
	public Transform p_icon_productBook;
	public Transform pt_attachProductLifeCycle;
	Transform _currentIcon_productBook;
	public Vector3 offset_icon_productBook = new Vector3(0, 1.2f, 0);
	
	public AudioSource audioSource;
	public AudioClip audioClip;
	
	ItemData _productCreatorItemData;
	
	
	
	#region tutorial ===============================================================
	public GameObject tutorBtn;
	string tutorPathA = "prefabs/Tutor/ProductCreatorTutorA";
	string tutorPathB = "prefabs/Tutor/ProductCreatorTutorB";
	string tutorPathC = "prefabs/Tutor/ProductCreatorTutorC";
	string tutorPathD = "prefabs/Tutor/ProductCreatorTutorD";
	#endregion
	
	
	//=================================================================================
	public static Dictionary<ProductLifeCycleState, ProductCreatorManagePanel> ManagePanelMaps = new Dictionary<ProductLifeCycleState, ProductCreatorManagePanel>();
	
	/// <summary>
	/// Null while the creator is empty.
	/// </summary>
	public ProductLifeCycle productLifeCycle;
	
	/// <summary>
	/// False only while a new product is hidden, so the next progress fill reveals it instead of
	/// advancing its cycle.
	/// </summary>
	bool _isShowingProductLifeCycle = true;
	ItemData _productLifeCycleItemData;
	
	
	
	void Start(){//because there might be some run-time adding of food product, we need to read its data during runtime
		base.Start();
		
		_productCreatorItemData = GetComponent<ItemData>();
		
		// Creates the book icon hidden; updateNotes shows it again when no product is assigned.
		enableProductbookIcon(false);
		
		actionSelectableItem.setNormalNoteShowable(false);
		
		updateNotes();
		
		addListeners();
		
		createTutor();
		
		// Non-host players get both notes hidden and disabled.
		if(GameData.IsHostPlayer){
		}else{
			actionSelectableItem.canShowActionNote = false;
			actionSelectableItem.canShowNormalNote = false;
			actionSelectableItem.showActionNote(false);
			actionSelectableItem.showNormalNote(false);
		}
	}
	
	/// <summary>
	/// Every creator hears these events; onProductSelected checks CurrentSelectedProductCreator, so
	/// only the creator that opened the book buys the product.
	/// </summary>
	public void addListeners(){
		ProductSystem.OnProductSelected += onProductSelected;
		ProductSystem.OnProductBookClose += onProductBookClosed;

		actionSelectableItem.OnSetSelected += onSetSelected;
		actionSelectableItem.OnActionWillTake+=manipulateProductCreator;
	}
	
	//A static method, so each instance of food appliance shares the same panel instance
	public static void SetManagePanel(ProductLifeCycleState plcs, ProductCreatorManagePanel pcmp){
		ManagePanelMaps[plcs] = pcmp;
	}
	
	/// <summary>
	/// Host only. While tutorials remain and another creator already holds a product, an empty
	/// creator returns without starting to poll. Steps 0, 2, 3 and 5 or 6 load prefabs A, B, C and
	/// D, spawn one icon here and pan the camera to it; steps 1 and 4 roll back to 0 and 3. The
	/// static showing flag stops a second creator from spawning its own icon.
	/// </summary>
	public void createTutor(){
		
		if(!GameData.IsHostPlayer)
				return;
		
		if(!TutorSystem.FinishedAllTutor()){
			//check if work with any tutor or not
			int productCreatorNum = 0;
			if(Store.CurrentStore.productCreators.Count>0){
				for(int i =0; i<Store.CurrentStore.productCreators.Count; i++){
					if(Store.CurrentStore.productCreators[i].productLifeCycle!=null){
						productCreatorNum+=1;
					}
				}
			}
			//if main tutor is still show, and productCreator is empty, then stop showing tutor
			if(productCreatorNum>0&&productLifeCycle==null){
				return;
			}
		}
		int tutorStep = TutorSystem.checkCurrentTutorStep();
		// The fee is granted and then spent by recoverVoidedProduct; with the default fee that is
		// +5 then -5 premium coins, so the tutorial recovery costs nothing.
		if(tutorStep==3&&productLifeCycle!=null&&productLifeCycle.state==ProductLifeCycleState.Voided){
			GameController.AddCoins(CurrencyType.PremiumCoin,RecoverVoidedProductFee);
			recoverVoidedProduct();
		}
		if(!TutorSystem.isProductCreatorShowingTutorial){
			if(tutorStep==0|| tutorStep==2 || tutorStep==3 || tutorStep==5 ||tutorStep==6){
				if(tutorBtn == null){
					string res = string.Empty;
					if(tutorStep==0){
						res = tutorPathA;
					}else if(tutorStep==2){
						res = tutorPathB;
					}else if(tutorStep==3){
						res = tutorPathC;
					}else if(tutorStep==5||tutorStep==6){
						res = tutorPathD;
					}
					tutorBtn = (GameObject)Instantiate(Resources.Load(res));
					TutorIcon ti = tutorBtn.GetComponentInChildren<TutorIcon>();
					TouchLocalMovement touchLocal = GameController.GetInstance().touchOrbit.cameraPanAgent;
					touchLocal.setReferenceDestination(gameObject.transform);
					// Step 6 is assigned without a finish check.
					if(!TutorSystem.CheckTutorFinish(0)&& TutorSystem.checkCurrentTutorStep()==0){
						ti.step = 0;
					}else if(!TutorSystem.CheckTutorFinish(2)&& TutorSystem.checkCurrentTutorStep()==2){
						ti.step = 2;
					}else if(!TutorSystem.CheckTutorFinish(3)&& TutorSystem.checkCurrentTutorStep()==3){
						ti.step = 3;
					}else if(!TutorSystem.CheckTutorFinish(5)&& TutorSystem.checkCurrentTutorStep()==5){
						ti.step = 5;
					}else if(TutorSystem.checkCurrentTutorStep()==6){
						ti.step = 6;
					}
					
					tutorBtn.transform.position = gameObject.transform.position;	
					TutorSystem.isProductCreatorShowingTutorial = true;
				}
			}else if(tutorStep==1){
				TutorSystem.BackToTutorStep(0);
			}else if(tutorStep==4){
				TutorSystem.BackToTutorStep(3);
			}
		}
		// checkCreateTutor cancels this repeat before calling back here, so one repeat runs at a
		// time; CancelInvoke() stops every invoke on this component.
		InvokeRepeating("checkCreateTutor", 1.0f, 1.0f);
		
	}
	/// <summary>
	/// While the step is 0, 2, 3, 5 or 6, this rebuilds the icon through createTutor; otherwise it
	/// clears the flag and destroys the icon, and polling stops only once the step is past 7.
	/// </summary>
	public void checkCreateTutor(){
		if(TutorSystem.checkCurrentTutorStep()==0|| TutorSystem.checkCurrentTutorStep()==2 || TutorSystem.checkCurrentTutorStep()==3 || TutorSystem.checkCurrentTutorStep()==5 || TutorSystem.checkCurrentTutorStep()==6){
			//still working on product creator
			CancelInvoke();
			createTutor();
		}else{
			if(TutorSystem.currentTutorStep>7){
				this.CancelInvoke();
				TutorSystem.isProductCreatorShowingTutorial = false;
				if(tutorBtn!=null){
					Destroy(tutorBtn);
				}	
			}else{
				TutorSystem.isProductCreatorShowingTutorial = false;
				if(tutorBtn!=null){
					Destroy(tutorBtn);
				}	
			}
		}
	}
	/// <summary>
	/// Destroys the icon at once and frees the shared flag. An unfinished step also releases the
	/// camera pan, and finishing step 5 also finishes 3 and 4 while 3 is still open. The step is
	/// marked finished either way.
	/// </summary>
	public void finishTutorStep(int step){
		//destory current icon
		if(tutorBtn!=null){
			DestroyImmediate(tutorBtn);
		}
		TutorSystem.isProductCreatorShowingTutorial = false;
		//recover a back-cam-view
		if(!TutorSystem.CheckTutorFinish(step)){
			if(step==5){
				//finish step4 too.
				if(!TutorSystem.CheckTutorFinish(3)){
					TutorSystem.FinishedTutorStep(3);
					TutorSystem.FinishedTutorStep(4);	
				}
			}
			GameController.GetInstance().touchOrbit.cameraPanAgent.setReferenceDestination(null);
		}
		TutorSystem.FinishedTutorStep(step);
	}
	
	#region Event Delegation ========================================
	
	void onProductSelected(string categoryIndex, string itemIndex){
		
		if(ProductSystem.CurrentSelectedProductCreator == this){
			
			int productionFee = ProductSystem.ProductGenericDataMaps[GameData.GetFullItemID(categoryIndex, itemIndex)].productionFee;
			
			// If SpendCoins fails, nothing is created and only a warning is logged.
			if(GameController.SpendCoins(CurrencyType.BasicCoin, productionFee))
					instantiateProductLifeCycle(categoryIndex, itemIndex);
			else
					Debug.LogWarning("Not enough coins?");
		}
	}
	
	/// <summary>
	/// Closing any book deselects every subscribed creator.
	/// </summary>
	void onProductBookClosed(){
		actionSelectableItem.setSelected(false);
	}
	
	void onCycleStateChanged(ProductLifeCycleState plcs){
		switch(plcs){
		case ProductLifeCycleState.Served:
			
			// On success, tutorial step 6 ends and the product is recorded as finished, then
			// destroyed.
			if(Store.CurrentStore.serveProductPoolOnCounter(productLifeCycle)){
				//Crazy Tap
				finishTutorStep(6);	
				ProductSystem.FinishProduct(productLifeCycle.getItemData().categoryIndex, productLifeCycle.getItemData().itemIndex);
				destroyProductLifeCycle();
			}else{
				// When no counter is free, the index is set to productProgresses.Length and the
				// product stays on this creator.
				productLifeCycle.changeCycleIndex(productLifeCycle.productProgresses.Length);
				GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2,"There is not enough food counter!");
			}
			
			break;
		case ProductLifeCycleState.Waiting:
			finishTutorStep(2);
			actionSelectableItem.setSelected(false);
			// Waiting skips updateNotes and ends the selection.
			return;
		case ProductLifeCycleState.Prepared:
			//finish tutorial3
			finishTutorStep(5);	
			break;
		}
		
		updateNotes();
	}
	#endregion
	
	
	void instantiateProductLifeCycle(string categoryIndex, string itemIndex){
		
		GameObject plcGO = GameController.Instantiate(categoryIndex, itemIndex);
		
		ProductLifeCycle plc = plcGO.GetComponent<ProductLifeCycle>();
		
		assignProductLifeCycle(plc);
		plc.Start();//this is a patch, because the instantiated GO's Start function() seems have some loading seq. prob.
		
		// Hidden so that the first fill of the bar started below reveals it rather than advancing
		// it.
		showProductLifeCycle(false);
		
		updateNotes();
		enableProgressBar();
		actionSelectableItem.setSelected(false);
		
	}	
	void destroyProductLifeCycle(){
		
		// Unsubscribing before Destroy and nulling the field make later checks see an empty
		// creator.
		productLifeCycle.OnCycleStateChanged -= onCycleStateChanged;
		
		Destroy(productLifeCycle.gameObject);
		productLifeCycle = null;
		
		AudioController.StopMusic(audioSource);
		
	}
	

	#region ProductSystem Intefaces =============================================
	
	public void assignProductLifeCycle(ProductLifeCycle plc){
		
		// Destroys any earlier product, so only one lifecycle reports to this creator.
		removeProduct();
		
		productLifeCycle = plc;
		_productLifeCycleItemData = productLifeCycle.GetComponent<ItemData>();
		
		plc.OnCycleStateChanged += onCycleStateChanged;
		
		Transform plcT = productLifeCycle.transform;
		// Parented to the first AttachPoint found among the children, with zeroed local position
		// and rotation.
		plcT.parent = GetComponentInChildren<AttachPoint>().transform;
		plcT.localPosition = Vector3.zero;
		plcT.localEulerAngles = Vector3.zero;
		
		
		AudioController.PlayMusic(audioSource, audioClip);
	}
	
	void advanceProductLifeCycle(){
		productLifeCycle.advanceCycle();
		
		// The effect needs both a prefab and a product that still exists after advancing.
		if(p_productStateChangeEffect && productLifeCycle){
			Instantiate(p_productStateChangeEffect, productLifeCycle.transform.position, productLifeCycle.transform.rotation);
		}
	}
	
	//Make the assigned ProductLifeCycle's renderer component either true(show) or false(hide)
	void showProductLifeCycle(bool b){
		if(productLifeCycle){
			Renderer[] _r = productLifeCycle.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in _r)
				r.enabled = b;
			
			_isShowingProductLifeCycle = b;
		}
	}
	
	/// <summary>
	/// Host only. An empty creator opens the book. Waiting and Voided finish tutor step 3 and open
	/// the panel for that state, so ManagePanelMaps needs entries for both; any other state runs
	/// the progress bar.
	/// </summary>
	void manipulateProductCreator(){
		if(!GameData.IsHostPlayer){
			return;
		}
		AudioController.PlayOneShot(AudioController.TAP_PRODUCT);
		
		if(productLifeCycle){
			switch(productLifeCycle.state){
			case ProductLifeCycleState.Waiting:
			case ProductLifeCycleState.Voided:
				finishTutorStep(3);	
				ManagePanelMaps[productLifeCycle.state].enable(true);
				break;
			default:
				enableProgressBar();
				break;
			}
		}else{
			openProductBook();
		}

	}
	
	/// <summary>
	/// Works only in Waiting: it advances one step, or opens the purchase dialog when premium coins
	/// fall short.
	/// </summary>
	public void instantFinishProductCreation(){
		if(productLifeCycle && productLifeCycle.state == ProductLifeCycleState.Waiting){
			if(GameController.SpendCoins(CurrencyType.PremiumCoin, InstantFinishProductCreationFee)){
				advanceProductLifeCycle();
				//finish tutor4
				finishTutorStep(4);
				
				#region Custom: flurry count of buying instant cook iCook
				FlurryController.LogEvent("Instant cook bought");
				#endregion
			}else{
				GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
				Debug.Log("Not enough premium coins to finish product creation");
			}
			
		}else{
			Debug.Log("No product is being created, or its state is not 'Waiting'");
		}
	}
	
	public void recoverVoidedProduct(){
		if(productLifeCycle && productLifeCycle.state == ProductLifeCycleState.Voided){
			if(GameController.SpendCoins(CurrencyType.PremiumCoin, RecoverVoidedProductFee)){
				// Jumps to the last progress entry: with four entries, the index becomes 3.
				productLifeCycle.changeCycleIndex(productLifeCycle.productProgresses.Length-1);	
			}else{
				GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
			}
		}
	}
	
	public void removeProduct(){
		if(productLifeCycle){
			destroyProductLifeCycle();
			updateNotes();
		}
	}
	
	public void openProductBook(){
		ProductSystem.InitProductBook(getProductBookType());
		actionSelectableItem.setSelected(false);
	}

	#endregion


	
	
	/// <summary>
	/// Called after each bar fill. A hidden product is only revealed. Otherwise a reward star
	/// spawns, unless a Prepared product has no free counter, and then the cycle advances.
	/// </summary>
	public void progressBarFilledCompleted(){
		if(!_isShowingProductLifeCycle){
			showProductLifeCycle(true);
		}else{
			if(productLifeCycle.state != ProductLifeCycleState.Prepared || Store.CurrentStore.canServeProductPoolOnCounter(productLifeCycle)){
				//for now, we hard-code the begin/end to the attach point
				RewardStarCreator.CreateRewardStar(pt_attachProductLifeCycle.position, productLifeCycle);
			}
			
			advanceProductLifeCycle();
			
			// Checked again because destroyProductLifeCycle may have set the field to null.
			if(productLifeCycle && productLifeCycle.state!=ProductLifeCycleState.Waiting){
				actionSelectableItem.showActionNote(true);	
			}
			
			
		}
	}
	
	/// <summary>
	/// Creates the bar once under the action note point; the note stays hidden until the fill
	/// completes.
	/// </summary>
	void enableProgressBar(){
		
		if(_productProgressBar==null){
			_productProgressBar = Instantiate(p_productProgressBar) as ProductProgressBar;
			_productProgressBar.transform.parent = actionSelectableItem.pt_actionNote;
			_productProgressBar.transform.localPosition = Vector3.zero;
			_productProgressBar.init(this);
		}
		
		_productProgressBar.enable();
		
		actionSelectableItem.showActionNote(false);
	}
	
	
	void onSetSelected(bool b){
		// Set on deselection too; the notes refresh only on selection.
		ProductSystem.CurrentSelectedProductCreator = this;
		if(b==true)
				updateNotes();
	}
	
	/// <summary>
	/// The book icon shows only while empty; stats show only while Waiting and while this item is
	/// selected.
	/// </summary>
	void updateNotes(){
		showActionNote();
		
		if(productLifeCycle!= null){
			enableProductbookIcon(false);
			
			if(productLifeCycle.state == ProductLifeCycleState.Waiting){
				if(SelectionSystem.SelectedItem == actionSelectableItem){
					showStatOnNormalNote();
				}
			}else
					disableNormalNote();
			
		}else{
			enableProductbookIcon(true);
			
			disableNormalNote();
		}
	}
	
	void enableProductbookIcon(bool b){
		if(!_currentIcon_productBook){
			_currentIcon_productBook = Instantiate(p_icon_productBook) as Transform;
			_currentIcon_productBook.parent = pt_attachProductLifeCycle;
			_currentIcon_productBook.localPosition = offset_icon_productBook;
		}
		
		if(GameData.IsHostPlayer){
			_currentIcon_productBook.gameObject.SetActiveRecursively(b);
		}else{
			_currentIcon_productBook.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Empty, Waiting, Voided and Served say MANAGE; InProgress and WaitCompleted say PREPARE;
	/// Prepared says SERVE.
	/// </summary>
	void showActionNote(){
		if(productLifeCycle==null){
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n MANAGE");
		}else{
			switch(productLifeCycle.state){
			case ProductLifeCycleState.InProgress:
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n PREPARE");
				break;
			case ProductLifeCycleState.Waiting:
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n MANAGE");
				break;
			case ProductLifeCycleState.WaitCompleted:
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n PREPARE");
				break;
			case ProductLifeCycleState.Prepared:
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n SERVE");
				break;
			case ProductLifeCycleState.Voided:
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n MANAGE");
				break;
			case ProductLifeCycleState.Served:
				actionSelectableItem.setText_actionNote(0, "Tap Again to\n MANAGE");
				break;
			}
		}
	}
	
	#region private clean method for NormalNote =========================
	
	void showStatOnNormalNote(){
		if(GameData.IsHostPlayer){
			actionSelectableItem.setNormalNoteShowable(true);
			actionSelectableItem.showNormalNote(true);
			
			actionSelectableItem.setText(1, TimeUtils.ConvertTimeToString( TimeManager.GetRemainingTime( productLifeCycle.completePreparationDateTime ) ) +" left");
			
			actionSelectableItem.setText(0, _productLifeCycleItemData.name);
			
		}
	}
	
	void disableNormalNote(){
		actionSelectableItem.setNormalNoteShowable(false);
	}
	
	#endregion
	
	//For patch
	void Update(){
		// Keeps the countdown live, since showStatOnNormalNote writes it only once.
		if(productLifeCycle && productLifeCycle.state==ProductLifeCycleState.Waiting)
			actionSelectableItem.setText(1, TimeUtils.ConvertTimeToString( TimeManager.GetRemainingTime( productLifeCycle.completePreparationDateTime ) ) +" left");
	}
	
	public string getProductBookType(){
		// Throws KeyNotFoundException if this creator's full item ID is not in the map.
		return ProductSystem.ProductCreatorDataMaps[GameData.GetFullItemID(_productCreatorItemData.categoryIndex, _productCreatorItemData.itemIndex)].productBookType;
	}
	
	
	
}
