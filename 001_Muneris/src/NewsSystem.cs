/*
 * Pages through news entries deserialized from a resource XML and shows one at a time, with a
 * picture and an optional action button. Awake keeps a single instance, loads the list and sets
 * the static instance that initNewsPage draws through, so Awake must run first. Button presses
 * arrive through clickedBtn, which either turns the page, redrawing it and unloading resources, or
 * runs the page's action by news type and then closes the news dialog.
 */
using System.Collections.Generic;

using UnityEngine;

public class NewsSystem : MonoBehaviour
{

	public GameObject nextPageBtn;
	public GameObject prevPageBtn;
	public GameObject goToTargetPageBtn;

	public int currentPage = 0;

	public static NewsSystem _Instance;	
	public static bool _IsInited = false;

	public static List<NewsData> NewsDatas = new List<NewsData>();

	public Renderer newsPic;
	public TextMesh btnWording;
	
	public void Awake ()
	{
		// A duplicate is destroyed before it sets _Instance or reloads the data, so the first
		// NewsSystem stays in use.
		if(FindObjectsOfType(typeof(NewsSystem)).Length > 1)
		{
			Debug.LogWarning("More than 1 news system");
			DestroyImmediate(this.gameObject);
			return;			
		}
		
		_Instance = this;
		
		initXML();		
		
		_IsInited = true;		
	}
	
	public void initXML()
	{
		TextAsset aTextAsset = Resources.Load("XML/NewsDatas") as TextAsset;
		
		NewsDatas = new List<NewsData>(GameSerializer.DeserializeObject2<NewsData[]>(aTextAsset.text));
	}
	
	public static void initNewsPage()
	{	
		_Instance.createNewsPage();
	}
	
	public void createNewsPage()
	{
		// currentPage must index NewsDatas, so the list needs at least one entry before the first
		// draw.
		NewsData aData = NewsDatas[currentPage];
		
		Texture aTexture = Resources.Load(aData.newsPic) as Texture;		
		
		newsPic.material.mainTexture = aTexture;

		// The action button shows only when the entry has button wording.
		goToTargetPageBtn.SetActiveRecursively(aData.wordingOfNewsBtn != string.Empty);
		btnWording.text = aData.wordingOfNewsBtn;
		
		checkPage();
	}
	
	public void clickedBtn(NewsBtnType nbt)
	{
		switch(nbt)
		{
			case NewsBtnType.GoTarget:
				
				clickedGoTarget();				
				
				break;
			
			case NewsBtnType.NextPage:
			
				turnNextPage();
				
				break;
				
			case NewsBtnType.PrevPage:
			
				turnPrevPage();
				
				break;
		}
	}
	
	public void clickedGoTarget()
	{
		NewsData aData = NewsDatas[currentPage];
		
		switch(aData.newsType)
		{
			case NewsType.ProductNews:
				// With both category and item set, the matching product book opens at that item if
				// the player owns its creator; otherwise a message names the missing Stove, Grill
				// or Oven, and the name is left blank for other book types.
				if(aData.categoryIndex != string.Empty && aData.itemIndex != string.Empty)
				{
					if(ProductSystem.checkOwnProductCreator(ProductSystem.GetBookType(aData.categoryIndex)))
					{
						ProductSystem.InitProductBook(ProductSystem.GetBookType(aData.categoryIndex), aData.itemIndex);
					}
					else
					{
						string bookType = ProductSystem.GetBookType(aData.categoryIndex);
						string creatorName = string.Empty;
						
						switch(bookType)
						{
							case "Book_Stove":	
								creatorName = "Stove";
								break;
							case "Book_Grill":	
								creatorName = "Grill";
								break;
							case "Book_Oven":	
								creatorName = "Oven";
								break;
							default:
								break;
						}
						
						GameController.ShowManagePanel(GameDialogPanelType.MsgDialog2, "You don't have any available "+creatorName+" in your cafe!");
					}
				}
				else
				{
					ProductSystem.InitProductBook();					
				}
				break;
			case NewsType.StaffNews:
				if(aData.staffID != string.Empty)
				{
					StaffBookController.initStaffBook(aData.staffID);
				}
				else
				{
					StaffBookController.initStaffBook();
				}
				break;
			case NewsType.StoreNews:
				if(aData.categoryIndex != string.Empty)
				{				
					// The preset category and item are stored first; with active VIPs, the market
					// opens only after the player answers yes to the kick-away prompt. uint.Parse
					// throws on negative or non-numeric text.
					InventorySystem.PresetItemIndex = aData.itemIndex;
					InventorySystem.PresetCategoryIndex = (int)uint.Parse(aData.categoryIndex);
						if (VIPSystem.CurrentVIPDatasInEffect.Count > 0) 
						{
							GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, "Confirm to kick away VIP to enter design mode?",string.Empty, InventorySystem.OpenMarketInventoryWithSelectedCategory, null);
						}
						else
						{
							InventorySystem.OpenMarketInventoryWithSelectedCategory();
						}
				}
				else
				{				
						if (VIPSystem.CurrentVIPDatasInEffect.Count > 0) 
						{
							GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, "Confirm to kick away VIP to enter design mode?",string.Empty, InventorySystem.OpenMarketInventory, null);
						}
						else
						{							
							InventorySystem.OpenMarketInventory();
						}
				}			
				break;
			case NewsType.URLNews:
					
				if(aData.url != string.Empty)
				{
					Application.OpenURL(aData.url);
				}			
					
				break;
			case NewsType.QuestNews:
				
				QuestDialogViewController.OpenQuest();				

				break;
		}
		
		// Runs after every news type, including a URL entry whose URL is empty.
		GameController.CloseManagePanel(GameDialogPanelType.NewsDialog);
	}
	
	private void checkPage()
	{		
		
		// On the last page the next button hides, and on page 0 the previous button hides.
		if(currentPage == NewsDatas.Count-1)
		{
			nextPageBtn.SetActiveRecursively(false);
		}
		else
		{
			nextPageBtn.SetActiveRecursively(true);
		}
		
		if(currentPage > 0)
		{
			prevPageBtn.SetActiveRecursively(true);
		}
		else
		{
			prevPageBtn.SetActiveRecursively(false);
		}
	}
	
	public void turnNextPage()
	{
		int _prevPage = currentPage;
		
		// At the last page the index stays put, yet the page is still redrawn.
		if(currentPage != NewsDatas.Count-1)
			currentPage++;
		
		createNewsPage();
		
		// Resources are unloaded only when the page index actually moved.
		if(_prevPage != currentPage)
			if(currentPage % 1 == 0)
				OptimizationUtils.UnloadResourceAssets(260);
	}
	
	public void turnPrevPage()
	{
		int _prevPage = currentPage;
		
		if(currentPage > 0)
			currentPage--;
		
		createNewsPage();
		
		if(_prevPage != currentPage)
			if(currentPage % 1 == 0)
				OptimizationUtils.UnloadResourceAssets(260);
	}
}
