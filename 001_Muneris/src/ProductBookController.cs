/*
 * Runs the product book dialog. initProductBook loads materials, builds the category lists from
 * ProductSystem, moves to the page holding a requested item and shows category 0 ("ALL");
 * closeProductBook undoes this. Buttons reach it through clickedProductBook, clickedCategory and
 * selectedProduct. currentCategory picks currentProductList, and currentPage indexes that list in
 * pages of productSelection.Length slots. updateProduckBookPage redraws the slots, page dots and
 * arrows from this state. Category button i maps to categoryProductList[i-1], and 0 means all
 * products.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ProductBookController : MonoBehaviour {
	
	public GameObject productBook;

	public GameObject fullScreenBlocker;
	public GameObject tutor;
	
	/// <summary>
	/// This is the zero-based page into currentProductList. It is kept between openings of the same
	/// book type.
	/// </summary>
	public int currentPage;
	/// <summary>
	/// This is the page count of the current list, ceil(count / slots), and it is 0 for an empty
	/// list.
	/// </summary>
	public int currentProductOwnPage;
	public int currentCategory;
	
	/// <summary>
	/// The length of this array is the page size used in all page arithmetic.
	/// </summary>
	public GameObject[] productSelection;
	/// <summary>
	/// Slot 0 is "ALL". The material arrays are indexed in parallel and need at least this many
	/// entries.
	/// </summary>
	public GameObject[] categorySelection;
	
	public GameObject previousPage;
	public GameObject nextPage;
	
	public Material[] selectedCategoryMat;
	public Material[] unselectedCategoryMat;
	
	public Material ratingOnMat;
	public Material ratingOffMat;
	
	public GameObject displayPageIcon;
	public GameObject displaySelectPageIcon;
	
	public GameObject displayBar;
	
	
	
	
	public TextMesh coinsText;
	public TextMesh pcoinsText;
	
	public GameObject tutorPage;
	
	
	private bool _isSelected = false;
	
	/// <summary>
	/// This is the horizontal gap between page dots in the display bar's local units.
	/// </summary>
	private float btnDistance = 0.03f;
	
	/// <summary>
	/// Holds the last opened book type. It is compared before being overwritten so the same type
	/// keeps its page.
	/// </summary>
	private string currentProductBookType;
	
	public TweenElement tweenElement;
	
	public Renderer bgMat;
	public Renderer[] selectionMat;
	public Renderer[] selectionLockMat;
	
	private string bgPath = "UI/Materials/ui_cb_8";
	private string selectionPath = "UI/Materials/ui_cb_1";
	
	
	private string lockSelectionPath = "UI/Materials/ui_cb_1_lockbg";
	
	
	
	/// <summary>
	/// The category-0 list, keyed by ProductSystem.CurrentProductBookType.
	/// </summary>
	private List<ProductGenericData> allProductList;
	
	private List<ProductGenericData> currentProductList;
	
	/// <summary>
	/// initCategoryData assigns only as many entries as the book has categories and leaves the rest
	/// as they were. clickedCategory ignores a null entry.
	/// </summary>
	private List<ProductGenericData>[] categoryProductList = new List<ProductGenericData>[4];

	
	public void initProductBook(string productBookType, string itemIndex){
		
		OptimizationUtils.UnloadResourceAssets(260.0f);
		
		if(!TutorSystem.CheckTutorFinish(0)){
			TutorSystem.FinishedTutorStep(0);//for preventing the tutor coming back to player.
		}
		
		//for preventing close product book btn pressed while tutor on level 0
		if(!TutorSystem.CheckTutorFinish(6) && !TutorSystem.FinishedAllTutor()){
			// While tutor step 6 is pending, the book refuses to open if any creator already has a
			// lifecycle, before anything is loaded or registered.
			for(int i=0;i<Store.CurrentStore.productCreators.Count;i++){
				if(Store.CurrentStore.productCreators[i].productLifeCycle!=null){
					
					return;
					
				}
			}
		}
		
		if(currentProductBookType!=productBookType){//reset page index
			currentPage = 0;
		}
		
		// The order matters: initCategoryData fills allProductList, which checkTargetPage scans.
		// changeCategory then passes resetPage false so the page found is kept.
		loadUI(true);
		
		currentProductBookType = productBookType;
		
		productBookTransition(true);
		
		initCategoryData();
		
		nameCategory();
		
		goTargetPage(itemIndex);
		
		changeCategory(0, false);
		// Cleared on each open. selectedProduct sets it so only one product is chosen per opening.
		_isSelected = false;

		updateStats();
		
		
		// The tutor hint stays visible until step 1 is finished, which selectedProduct does on the
		// first pick.
		if(TutorSystem.CheckTutorFinish(1)){
			tutor.SetActiveRecursively(false);	
		}else{
			
			tutor.SetActiveRecursively(true);
		}
		
		// Registers the dialog, and closeProductBook removes it with DeductDialog.
		GameController.AddDialog(this.gameObject);
		
	}
	
	
	
	
	void goTargetPage(string itemIndex){
		// An empty index leaves currentPage as it was.
		if(itemIndex != string.Empty){
			checkTargetPage(itemIndex);
		}
	}
	
	void checkTargetPage(string itemIndex){
		
		for(int i=0;i<allProductList.Count;i++){
			
			if(allProductList[i].itemIndex == itemIndex){
				
				// For example, with 6 slots, the item at index 13 lands on page 13/6 = 2. If no
				// item matches, the page is unchanged.
				currentPage = (int)Mathf.Floor(i/productSelection.Length);
				
				break;
				
			}
		}
		
	}
	
	void loadUI(bool isOn){
		if(isOn){
			// The off branch nulls the same renderers, so the book holds these materials only
			// while open.
			bgMat.material = Resources.Load(bgPath) as Material;
			for(int i=0;i<selectionMat.Length;i++){
				selectionMat[i].material = Resources.Load(selectionPath) as Material;
			}
			
			for(int i=0;i<selectionLockMat.Length;i++){
				selectionLockMat[i].material = Resources.Load(lockSelectionPath) as Material;
			}
		}else{
			bgMat.material = null;
			for(int i=0;i<selectionMat.Length;i++){
				selectionMat[i].material = null;
			}
			
			for(int i=0;i<selectionLockMat.Length;i++){
				selectionLockMat[i].material = null;
			}
		}
	}
	
	void closeProductBook(){
		
		// The book tweens out and drops its materials before ProductSystem is told and the dialog
		// is deregistered.
		productBookTransition(false);
		
		loadUI(false);
		
		ProductSystem.CloseProductBook();
		
		GameController.DeductDialog(this.gameObject);
		
		OptimizationUtils.UnloadResourceAssets(260.0f);
	}
	
	void productBookTransition(bool isDisplay){
		if(isDisplay){
			tweenElement.tweenType = TweenType.ActiveDisplay;
		}else{
			tweenElement.tweenType = TweenType.DeactiveDisplay;
		}
		
		// The chosen type is stored on the element before it is passed on.
		TweenController.NoTweenMovementDispaly(tweenElement, tweenElement.tweenType);
	}
	
	
	public void clickedProductBook(ProductBookBtnType pbbt){
		switch(pbbt){
		case ProductBookBtnType.AddCoins:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			ConvertAndPurchaseController.ToConvertPage();
			break;
		case ProductBookBtnType.AddPoints:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			ConvertAndPurchaseController.ToPurchasePage();
			break;
			
		case ProductBookBtnType.Back:
			// Back plays no sound and does nothing.
			break;
			
		case ProductBookBtnType.Close:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			AudioController.PlayOneShot(AudioController.BUTTON_CLOSE);
			closeProductBook();
			break;
			
		case ProductBookBtnType.NextPage:
			AudioController.PlayOneShot(AudioController.DIALOG_PAGECHANGE);
			turnNextPage();
			break;
			
		case ProductBookBtnType.PreviousPage:
			AudioController.PlayOneShot(AudioController.DIALOG_PAGECHANGE);
			turnPrevPage();
			break;
		}
	}
	
	public void clickedCategory(int category){
		
		
		// Button indexes outside 0 to 4 do nothing, and no sound plays. For 1 to 4, the click
		// sound plays even when the category is absent and nothing changes.
		switch(category){
		case 0:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			changeCategory(category);
			break;
			
		case 1:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			if(categoryProductList[0]!=null){
				changeCategory(category);
			}
			break;
		case 2:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			if(categoryProductList[1]!=null){
				changeCategory(category);
			}
			break;
		case 3:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			if(categoryProductList[2]!=null){
				changeCategory(category);
			}
			break;
		case 4:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			if(categoryProductList[3]!=null){
				changeCategory(category);
			}
			break;
		}
	}
	
	void nameCategory(){
		
		// This reads ProductSystem.CurrentProductBookType rather than currentProductBookType.
		ProductBookData productBookData = ProductSystem.ProductBookGenericDatas[ProductSystem.CurrentProductBookType];
		
		for(int i=0;i<categorySelection.Length;i++){
			ProductBookCategoryTitle selectOptions = categorySelection[i].GetComponent<ProductBookCategoryTitle>();
			if(i==0){
				string displayName = "ALL";
				
				selectOptions.categoryTitleBg.text = displayName;
				
				selectOptions.categoryTitle.text = displayName;
			}else{
				// For example, with 2 available categories and 5 slots, slots 1 and 2 are named
				// from categories 0 and 1, and slots 3 and 4 are hidden.
				int index = i - 1;
				if(productBookData.productAvailableCategory.Length > index){
					categorySelection[i].SetActiveRecursively(true);
					
					ItemGenericData itemGenericData = GameData.GetItemGenericData(productBookData.productAvailableCategory[index], "name");
					string displayName = itemGenericData.name;
					
					selectOptions.categoryTitleBg.text = displayName;
					
					selectOptions.categoryTitle.text = displayName;
					
					
				}else{
					
					categorySelection[i].SetActiveRecursively(false);
					
				}
			}
		}
		
	}
	
	
	public void selectedProduct(string categoryIndex, string itemIndex){
		
		if(!TutorSystem.CheckTutorFinish(1)){
			TutorSystem.FinishedTutorStep(1);
			tutor.SetActiveRecursively(false);
		}
		
		
		// With enough money and no earlier pick this opening, the product is chosen and the book
		// closes. A second pick before close does nothing.
		if(ProductSystem.CheckEnoughMoneyForPorduct(categoryIndex, itemIndex)){
			if(!_isSelected){
				ProductSystem.SelectedProduct(categoryIndex, itemIndex);
				_isSelected = true;
				closeProductBook();	
			}
		} else{
			// The shortfall is fee minus basic coins. For example, a fee of 150 with 100 coins
			// asks for 50.
			GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, ProductSystem.ProductGenericDataMaps[GameData.GetFullItemID(categoryIndex, itemIndex)].productionFee-GameData.CurrentPlayerData.basicCoins);
		}
	}
	
	void initCategoryData(){
		
		allProductList = ProductSystem.CategorizedProductGenericDatas[ProductSystem.CurrentProductBookType];//all products
		
		ProductBookData pbd = ProductSystem.ProductBookGenericDatas[ProductSystem.CurrentProductBookType];
		
		for(int i=0;i<categoryProductList.Length;i++){
			if(pbd.productAvailableCategory.Length>i){
				string productCategory = pbd.productAvailableCategory[i];
				
				categoryProductList[i] = ProductSystem.CategorizedProductGenericDatas[productCategory];
				
			}
			
		}
	}
	
	void changeCategory(int category){
		// The button path always returns to page 0. initProductBook calls the two-argument form to
		// keep its page.
		changeCategory(category, true);
	}
	
	void changeCategory(int category, bool resetPage){
		if(resetPage){
			currentPage = 0;
		}
		
		currentCategory = category;
		
		for(int i=0;i<categorySelection.Length;i++){
			if(i==currentCategory){
				// The selected slot gets its own entry from selectedCategoryMat, and every other
				// slot its entry from unselectedCategoryMat.
				categorySelection[i].renderer.material = selectedCategoryMat[i];
			}else{
				categorySelection[i].renderer.material = unselectedCategoryMat[i];
			}
		}
		
		selectedCategory(currentCategory);

		// UnloadUnusedAssets runs for specific categories only, not for "ALL".
		if(category != 0){
			Resources.UnloadUnusedAssets();
		}
	}
	
	void selectedCategory(int category){
		// An index outside 0 to 4 leaves currentProductList unchanged.
		switch(category){
		case 0:
			currentProductList = allProductList;
			break;
		case 1:
			currentProductList = categoryProductList[0];
			break;
		case 2:
			currentProductList = categoryProductList[1];
			break;
		case 3:
			currentProductList = categoryProductList[2];
			break;
		case 4:
			currentProductList = categoryProductList[3];
			break;
		}
		
		updateProduckBookPage();
	}
	
		
	private void updateProduckBookPage(){
		
		
		// For example, 14 products and 6 slots give ceil(14/6) = 3 pages. Page 2 fills two slots
		// with indexes 12 and 13 and hides four.
		currentProductOwnPage = (int)Mathf.Ceil((float)currentProductList.Count/(float)productSelection.Length);
		
		createPageDisplay();
		
		for(int i=0;i<productSelection.Length;i++){
			int productIndex = i + currentPage * productSelection.Length;
			
			if(productIndex<currentProductList.Count){
				
				productSelection[i].SetActiveRecursively(true);
				
				ProductBookSelectionInfo pbi = productSelection[i].GetComponent<ProductBookSelectionInfo>();
				
				ProductGenericData pgd = currentProductList[productIndex];
				ItemGenericData igd = GameData.GetItemGenericData(pgd.categoryIndex, pgd.itemIndex);
				
				pbi.categoryIndex = pgd.categoryIndex;
				
				pbi.itemIndex = pgd.itemIndex;
				
				pbi.productName.text = TextUtils.WordWrap(igd.name,14);
				pbi.productionFee.text = pgd.productionFee.ToString();
				
				// Shows coins per preparation, for example 5 per dish times 4 plates gives "+20".
				pbi.coinsEarn.text = "+"+pgd.coinsEarnedPerDish*pgd.numPlatesPerPreparation;
				
				pbi.expGain.text = "+"+pgd.expGained+"xp";
				
				pbi.numPlatesPerPreparation.text = "X"+pgd.numPlatesPerPreparation;
				
				// The thumbnail is loaded from Resources again on every redraw of each visible
				// slot.
				Texture outputTexture = Resources.Load(igd.thumbnailPath) as Texture;
				pbi.productIcon.material.mainTexture = outputTexture;
				
				pbi.preparationTime.text = TimeUtils.GetTimeString(pgd.preparationTime);
				
				updateProductCurrentLv(pgd, pbi);
				
				// The unlock text is set only when locked, because the lock hides whatever the
				// slot showed before.
				if(GameData.CurrentPlayerData.playerLevel<pgd.unlockedLevel){
					pbi.productSelectionLock(true);
					pbi.unlockLvDisplayText.text = "Unlock By Lv "+pgd.unlockedLevel;
				}else{
					pbi.productSelectionLock(false);
				}
				
				
				
				
				
				
			}else{
				
				
				productSelection[i].SetActiveRecursively(false);
				
			}
			
		}
		
		checkPage();
	}
	
	private void createPageDisplay(){
		
		// Dot i sits at firstXPos - i*btnDistance. For example, 3 pages give x = 0.045, 0.015 and
		// -0.015.
		float firstXPos = (currentProductOwnPage*btnDistance)/2.0f;
		
		if(displayBar.transform.childCount>0){
			// Only children carrying DisplayPageIcon are removed, so both dot prefabs need that
			// component or old dots stay. DestroyImmediate removes them before the new dots are
			// added.
			DisplayPageIcon[] pageIcon = displayBar.GetComponentsInChildren<DisplayPageIcon>();
			
			for(int i=0;i<pageIcon.Length;i++){
				GameObject.DestroyImmediate(pageIcon[i].gameObject);
			}
		}
		for(int i=0;i<currentProductOwnPage;i++){
			
			GameObject pageIcon;
			
			if(i==currentPage){
				// The current page gets the selected-dot prefab, and all others the plain one.
				pageIcon = displaySelectPageIcon;
			}else{
				pageIcon = displayPageIcon;
			}
			
			GameObject iconInstance = Instantiate(pageIcon) as GameObject;
			iconInstance.transform.parent = displayBar.transform;
			iconInstance.transform.localPosition = new Vector3((firstXPos-i*btnDistance),displayBar.transform.localPosition.y,0.5f);
		}
		
	}
	
	private void updateProductCurrentLv(ProductGenericData pgd, ProductBookSelectionInfo pbsi){
		
		float expPercentage = 0;
		int ratingNum = -1;
		
		// ratingNum starts at -1, and at that value no rating icon is lit.
		ProductSystem.checkProductCurrentExpPercentage(pgd, out expPercentage, out ratingNum);
		
		for(int i=0;i<pbsi.productLvRating.Length;i++){
			Renderer r = pbsi.productLvRating[i].renderer;
			// Icons 0 through ratingNum are lit. For example, a ratingNum of 2 lights the first
			// three.
			if(i<=ratingNum){
				r.material = ratingOnMat;
			}else{
				r.material = ratingOffMat;
			}
		}
		
		// The bar's x scale is the percentage value itself, so 0.5 gives half width.
		pbsi.lvBar.transform.localScale = new Vector3(expPercentage,1,1);
		
	}
	
	private void checkPage(){
		// With 0 pages currentPage 0 is already past the last page, so next is hidden too.
		if(currentPage >= currentProductOwnPage-1){
			nextPage.SetActiveRecursively(false);
		}else{
			nextPage.SetActiveRecursively(true);
		}
		
		// The previous-page arrow is hidden on page 0.
		if(currentPage>0){
			previousPage.SetActiveRecursively(true);
		}else{
			previousPage.SetActiveRecursively(false);
		}
	}
	
	public void turnNextPage(){
		
		// This local hides the previousPage arrow field within this method and holds the old
		// index.
		int previousPage = currentPage;
		
		// Does nothing on the last page (or with no pages), but the page is still redrawn.
		if(currentPage < currentProductOwnPage-1){
			currentPage ++;
		}
		updateProduckBookPage();
		
		// Assets are unloaded only after a real move onto an even page. For example, 1→2 unloads
		// and 0→1 does not.
		if(previousPage!=currentPage){
			if(currentPage%2 == 0){
				OptimizationUtils.UnloadResourceAssets(260.0f);
			}
		}
	}
	
	public void turnPrevPage(){
		
		int previousPage = currentPage;
		
		if(currentPage > 0){
			currentPage --;
		}
		updateProduckBookPage();
		
		// Moving 1→0 unloads, and 2→1 does not. On page 0, nothing moves but the page is redrawn.
		if(previousPage!=currentPage){
			if(currentPage%2 == 0){
				OptimizationUtils.UnloadResourceAssets(260.0f);
			}
		}
	}
	
	public void updateStats(){
		// Shows balances as they are at call time; initProductBook is the only caller here.
		coinsText.text = GameData.CurrentPlayerData.basicCoins.ToString();
		pcoinsText.text = GameData.CurrentPlayerData.premiumCoins.ToString();
	}
}
