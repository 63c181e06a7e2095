using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// The recipes: their tables, the product book, the appliance or counter the player is dealing
/// with, and how often each product has been cooked (its drill count, which rates it in the book).
/// One instance in the store scene loads the tables and holds the book.
/// </summary>
public class ProductSystem : MonoBehaviour {
	
	public ProductBookController productBookController;
	
	public string productGenericDataPath = "XML/ProductGenericData";
	public string productBookDataPath = "XML/ProductBookData";
	public string productCreatorDataPath = "XML/ProductCreatorData";
	public string productPoolMapDataPath = "XML/ProductLifeCycleToPoolMapData";
	public string productLevelUpInfoPath = "XML/ProductLevelUpInfo";
	public static string DrillSaveFileName = "ProductDrill_versioned.xml";
	
	private static ProductSystem _Instance;
	
	#region events ====================================================
	public static event Action<string, string> OnProductSelected;
	public static event Action OnProductBookClose;
	public static event Action<string, string> OnFinishMakeProduct;
	#endregion
	
	public static ProductCreator CurrentSelectedProductCreator;
	public static ProductCounter CurrentSelectedProductCounter;
	public static string CurrentProductBookType;
	
	#region data (keys "categoryIndex_itemIndex" unless told) ===========
	public static Dictionary<string, ProductGenericData> ProductGenericDataMaps = new Dictionary<string, ProductGenericData>();
	//key: product book type (all its products) or product category
	public static Dictionary<string, List<ProductGenericData>> CategorizedProductGenericDatas = new Dictionary<string, List<ProductGenericData>>();
	//key: product book type
	public static Dictionary<string, ProductBookData> ProductBookGenericDatas = new Dictionary<string, ProductBookData>();
	public static Dictionary<string, ProductCreatorData> ProductCreatorDataMaps = new Dictionary<string, ProductCreatorData>();
	public static Dictionary<string, int> CurrentProductDrillDatas = new Dictionary<string, int>();
	
	static Dictionary<string, ProductLifeCycleToPoolMapData> _PoolMapDatas = new Dictionary<string, ProductLifeCycleToPoolMapData>();
	static List<ProductLevelUpInfo> _LevelUpInfos = new List<ProductLevelUpInfo>();
	#endregion
	
	
	void Awake(){
		_Instance = this;
		
		loadTables();
		LoadDrillDatas();
	}
	
	/// <summary>
	/// Called when the game data is reset; the appliances of the old scene stop listening.
	/// </summary>
	public static void Reset(){
		OnProductSelected = null;
		OnProductBookClose = null;
		CurrentSelectedProductCreator = null;
		CurrentSelectedProductCounter = null;
		CurrentProductBookType = null;
	}
	
	void loadTables(){
		ProductGenericDataMaps = new Dictionary<string, ProductGenericData>();
		CategorizedProductGenericDatas = new Dictionary<string, List<ProductGenericData>>();
		ProductBookGenericDatas = new Dictionary<string, ProductBookData>();
		ProductCreatorDataMaps = new Dictionary<string, ProductCreatorData>();
		_PoolMapDatas = new Dictionary<string, ProductLifeCycleToPoolMapData>();
		
		foreach(ProductGenericData pgd in readTable<ProductGenericData>(productGenericDataPath)){
			ProductGenericDataMaps[GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex)] = pgd;
			if(!CategorizedProductGenericDatas.ContainsKey(pgd.categoryIndex))
				CategorizedProductGenericDatas[pgd.categoryIndex] = new List<ProductGenericData>();
			CategorizedProductGenericDatas[pgd.categoryIndex].Add(pgd);
		}
		
		//a book lists the products of its categories, in the order of its categories
		foreach(ProductBookData pbd in readTable<ProductBookData>(productBookDataPath)){
			ProductBookGenericDatas[pbd.productBookType] = pbd;
			List<ProductGenericData> bookProducts = new List<ProductGenericData>();
			foreach(string category in pbd.productAvailableCategory)
				bookProducts.AddRange(CategorizedProductGenericDatas[category]);
			CategorizedProductGenericDatas[pbd.productBookType] = bookProducts;
		}
		
		foreach(ProductCreatorData pcd in readTable<ProductCreatorData>(productCreatorDataPath))
			ProductCreatorDataMaps[GameData.GetFullItemID(pcd.categoryIndex, pcd.itemIndex)] = pcd;
		
		foreach(ProductLifeCycleToPoolMapData pmd in readTable<ProductLifeCycleToPoolMapData>(productPoolMapDataPath))
			_PoolMapDatas[GameData.GetFullItemID(pmd.categoryIndex, pmd.itemIndex)] = pmd;
		
		_LevelUpInfos = readTable<ProductLevelUpInfo>(productLevelUpInfoPath);
	}
	
	static List<T> readTable<T>(string path){
		return GameSerializer.DeserializeObject2<List<T>>(((TextAsset)Resources.Load(path)).text);
	}
	
	#region drill (times cooked) =======================================
	
	/// <summary>
	/// Every known product starts at 0, so a count can be read for any product.
	/// </summary>
	public static void LoadDrillDatas(){
		CurrentProductDrillDatas = new Dictionary<string, int>();
		foreach(string id in ProductGenericDataMaps.Keys)
			CurrentProductDrillDatas[id] = 0;
		
		if(File.Exists(CrossPlatformManager.DocumentRoot() + DrillSaveFileName)){
			List<ProductDrillData> drills = ServerSyncController.GetInstanceFromVersionedSave<List<ProductDrillData>>(DrillSaveFileName);
			if(drills != null){
				foreach(ProductDrillData pdd in drills)
					CurrentProductDrillDatas[GameData.GetFullItemID(pdd.categoryIndex, pdd.itemIndex)] = pdd.exp;
			}else{
				ServerSyncController.MarkVersionedSaveAsDirty(DrillSaveFileName);
			}
		}
	}
	
	public static void SaveDrillDatas(){
		List<ProductDrillData> drills = new List<ProductDrillData>();
		foreach(KeyValuePair<string, int> pair in CurrentProductDrillDatas){
			if(pair.Value > 0){
				ProductGenericData pgd = ProductGenericDataMaps[pair.Key];
				ProductDrillData pdd = new ProductDrillData();
				pdd.categoryIndex = pgd.categoryIndex;
				pdd.itemIndex = pgd.itemIndex;
				pdd.exp = pair.Value;
				drills.Add(pdd);
			}
		}
		GameSerializer.SerializeObject(drills, CrossPlatformManager.DocumentRoot() + DrillSaveFileName, true);
	}
	
	/// <summary>
	/// The product's rating from its drill count: ratingNum is the number of levels passed minus
	/// one (-1: none yet), expPercentage (0..1) the way through the next level (1 at the top).
	/// </summary>
	public static void checkProductCurrentExpPercentage(ProductGenericData pgd, out float expPercentage, out int ratingNum){
		int exp = CurrentProductDrillDatas[GameData.GetFullItemID(pgd.categoryIndex, pgd.itemIndex)];
		ratingNum = -1;
		expPercentage = 1;
		foreach(ProductLevelUpInfo info in _LevelUpInfos){
			if(exp < info.ToNextLvExp){
				expPercentage = (float)exp / info.ToNextLvExp;
				return;
			}
			exp -= info.ToNextLvExp;
			ratingNum++;
		}
	}
	#endregion
	
	#region product book ===============================================
	
	/// <summary>
	/// Reopens the book last shown, or the first book.
	/// </summary>
	public static void InitProductBook(){
		InitProductBook(CurrentProductBookType ?? firstBookType());
	}
	
	public static void InitProductBook(string productBookType){
		InitProductBook(productBookType, string.Empty);
	}
	
	/// <summary>
	/// Opens the book of that type at the page of itemIndex (string.Empty: the page last shown).
	/// </summary>
	public static void InitProductBook(string productBookType, string itemIndex){
		CurrentProductBookType = productBookType;
		_Instance.productBookController.initProductBook(productBookType, itemIndex);
	}
	
	public static void CloseProductBook(){
		if(OnProductBookClose != null)
			OnProductBookClose();
	}
	
	public static void UpdateStats(){
		if(_Instance)
			_Instance.productBookController.updateStats();
	}
	
	static string firstBookType(){
		foreach(string bookType in ProductBookGenericDatas.Keys)
			return bookType;
		return string.Empty;
	}
	#endregion
	
	#region products ====================================================
	
	public static ProductGenericData GetProductGenericData(string categoryIndex, string itemIndex){
		ProductGenericData pgd;
		ProductGenericDataMaps.TryGetValue(GameData.GetFullItemID(categoryIndex, itemIndex), out pgd);
		return pgd;
	}
	
	public static ProductLifeCycleToPoolMapData GetProductLifeCycleToPoolMapData(string categoryIndex, string itemIndex){
		return _PoolMapDatas[GameData.GetFullItemID(categoryIndex, itemIndex)];
	}
	
	public static bool CheckEnoughMoneyForPorduct(string categoryIndex, string itemIndex){
		return GameController.CanSpendCoins(CurrencyType.BasicCoin, GetProductGenericData(categoryIndex, itemIndex).productionFee);
	}
	
	/// <summary>
	/// The selected appliance pays the fee and starts the dish; the started dish is saved.
	/// </summary>
	public static void SelectedProduct(string categoryIndex, string itemIndex){
		if(OnProductSelected != null)
			OnProductSelected(categoryIndex, itemIndex);
		
		GameController.SaveProductLifeCycles();
	}
	
	/// <summary>
	/// A dish has been served onto a counter: count it, save the counters and the count. A count
	/// that passes the product's next level opens the product level-up dialog and pays that
	/// level's gifts.
	/// </summary>
	public static void FinishProduct(string categoryIndex, string itemIndex){
		ProductGenericData pgd = GetProductGenericData(categoryIndex, itemIndex);
		float expPercentage;
		int ratingNum, newRatingNum;
		checkProductCurrentExpPercentage(pgd, out expPercentage, out ratingNum);
		
		CurrentProductDrillDatas[GameData.GetFullItemID(categoryIndex, itemIndex)]++;
		SaveDrillDatas();
		GameController.SaveProductPools();
		
		checkProductCurrentExpPercentage(pgd, out expPercentage, out newRatingNum);
		if(newRatingNum > ratingNum){
			GameController.ProductLevelUp(categoryIndex, itemIndex);
			foreach(GiftInfo gift in _LevelUpInfos[newRatingNum].productLevelUpGift){
				if(gift.giftType == GiftType.Coins)
					GameController.AddCoins(CurrencyType.BasicCoin, gift.valueOfGift);
				else if(gift.giftType == GiftType.PremiumCoins)
					GameController.AddCoins(CurrencyType.PremiumCoin, gift.valueOfGift);
				else if(gift.giftType == GiftType.Exp)
					GameController.GainExp(gift.valueOfGift);
			}
		}
		
		if(OnFinishMakeProduct != null)
			OnFinishMakeProduct(categoryIndex, itemIndex);
	}
	
	/// <summary>
	/// The first book that lists the category, or string.Empty.
	/// </summary>
	public static string GetBookType(string categoryIndex){
		foreach(ProductBookData pbd in ProductBookGenericDatas.Values)
			if(Array.IndexOf(pbd.productAvailableCategory, categoryIndex) >= 0)
				return pbd.productBookType;
		return string.Empty;
	}
	
	public static bool checkOwnProductCreator(string productBookType){
		foreach(ProductCreator pc in Store.CurrentStore.productCreators)
			if(pc.getProductBookType() == productBookType)
				return true;
		return false;
	}
	#endregion
}
