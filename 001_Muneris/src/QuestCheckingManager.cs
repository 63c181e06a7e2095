/*
 * Turns game events into quest progress. Awake subscribes handlers to static events on the
 * product, furnishing, staff, controller, photo, interactive-event and coin systems, and OnDestroy
 * removes the same set. Each handler passes QuestSystem a quest category, then either a subtype
 * string or a target ID, and an amount. The two listener lists must stay in step, or a destroyed
 * manager stays subscribed to static events.
 */
using UnityEngine;
using System.Collections.Generic;


public class QuestCheckingManager : MonoBehaviour 
{

	void Awake()
	{
		addListeners();
	}

	void OnDestroy()
	{
		removeListeners();
	}
	
	void addListeners()
	{
		ProductSystem.OnFinishMakeProduct += onFinishMakeProduct;
		FurnishingSystem.OnFinishBuyItemQuest += onFinishBuyItemQuest;
		
		StaffManager.OnFinishHireStaff += onFinishHireStaff;
		StaffManager.OnWakeUpStaff += onWakeUpStaff;
		StaffManager.OnRecoveredStaff += onRecoveredStaff;
		
		GameController.OnFinishOfflineEarning += onFinishOfflineEarning;
		GameController.OnFinishLevelUp += onFinishLevelUp;
		
		GameController.OnFinishBuyInAppPurchase += onFinishBuyInAppPurchase;
		
		
		PhotoTakingAndUploadSystem.OnFinishSavePhoto += onFinishSavePhoto;
		
		InteractiveEventSystem.OnFinishInteractiveEvent += onFinishInteractiveEvent;

		CoinsReward.OnCollectCoins += onCollectCoins;
	}

	void removeListeners()
	{
		ProductSystem.OnFinishMakeProduct -= onFinishMakeProduct;
		FurnishingSystem.OnFinishBuyItemQuest -= onFinishBuyItemQuest;
		
		StaffManager.OnFinishHireStaff -= onFinishHireStaff;
		StaffManager.OnWakeUpStaff -= onWakeUpStaff;
		StaffManager.OnRecoveredStaff -= onRecoveredStaff;
		
		GameController.OnFinishOfflineEarning -= onFinishOfflineEarning;
		GameController.OnFinishLevelUp -= onFinishLevelUp;
		
		GameController.OnFinishBuyInAppPurchase -= onFinishBuyInAppPurchase;
		
		
		PhotoTakingAndUploadSystem.OnFinishSavePhoto -= onFinishSavePhoto;
		
		InteractiveEventSystem.OnFinishInteractiveEvent -= onFinishInteractiveEvent;

		CoinsReward.OnCollectCoins -= onCollectCoins;
	}

	private static Dictionary<string, int> dailyCoinEarned;

	/// <summary>
	/// Satisfaction rewards advance Misc subtype "7", and every other reward type advances subtype
	/// "8"; the amount collected is not used.
	/// </summary>
	void onCollectCoins (RewardType rt, bool saveStats, CurrencyType ct, int amount)
	{
		if(rt == RewardType.Satisfaction)
		{
			QuestSystem.AdvanceActiveQuestsProgress("Misc", "7", 1);
		}
		else
		{
			QuestSystem.AdvanceActiveQuestsProgress("Misc", "8", 1);
		}

	}

	void onFinishInteractiveEvent (InteractiveEventData eventData, Vector3 pos)
	{
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Misc", eventData.ID, 1);
	}
	
	void onFinishMakeProduct (string categoryIndex, string itemIndex)
	{
		// The full item ID built from category and item indexes drives target-specific cooking
		// quests.
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Cooking", GameData.GetFullItemID(categoryIndex, itemIndex), 1);
		// Category quests (stove, grill, oven) advance by subtype; an unknown category has none.
		string subType = getProductRelatedQuestSubType(categoryIndex);
		if(subType != string.Empty)
			QuestSystem.AdvanceActiveQuestsProgress("Cooking", subType, 1);
	}
	
	void onFinishBuyItemQuest (string categoryIndex, string itemIndex)
	{
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Buying", GameData.GetFullItemID(categoryIndex, itemIndex), 1);
	}
	
	/// <summary>
	/// Hiring advances both the generic Staff quest and any quest targeting this staff ID; waking
	/// and recovering do the same under Staff2 and Staff3.
	/// </summary>
	void onFinishHireStaff (string staffID)
	{
		QuestSystem.AdvanceActiveQuestsProgress("Staff", "0", 1);
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Staff", staffID, 1);
	}
	
	void onWakeUpStaff (string staffID)
	{
		QuestSystem.AdvanceActiveQuestsProgress("Staff2", "0", 1);
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Staff2", staffID, 1);
	}
	
	void onRecoveredStaff (string staffID)
	{
		QuestSystem.AdvanceActiveQuestsProgress("Staff3", "0", 1);
		QuestSystem.AdvanceActiveQuestsProgressWithTargetID("Staff3", staffID, 1);
	}
	
	/// <summary>
	/// Advances by the coins earned rather than by 1.
	/// </summary>
	void onFinishOfflineEarning (int amount)
	{
		QuestSystem.AdvanceActiveQuestsProgress("Goal", "0", amount);
	}
	
	void onFinishLevelUp (int newLV)
	{
		QuestSystem.AdvanceActiveQuestsProgress("Goal", "1", 1);
	}
	
	void onFinishBuyInAppPurchase (string package)
	{
	}
	
	void onFinishSavePhoto ()
	{
		QuestSystem.AdvanceActiveQuestsProgress("Misc", "0", 1);
	}
	
	/// <summary>
	/// Only the twelve listed category names map to a subtype, and matching is exact.
	/// </summary>
	string getProductRelatedQuestSubType(string categoryIndex)
	{
		switch(categoryIndex)
		{
		case "Stove_Breakfast":
		case "Stove_Lunch":
		case "Stove_Dinner":
		case "Stove_Dessert":
			return "0";
		case "Oven_Breakfast":
		case "Oven_Lunch":
		case "Oven_Dinner":
		case "Oven_Dessert":
			return "2";
		case "Grill_Breakfast":
		case "Grill_Lunch":
		case "Grill_Dinner":
		case "Grill_Dessert":
			return "1";
		}
		return string.Empty;
	}
	
}
