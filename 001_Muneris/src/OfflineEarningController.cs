/*
 * Estimates the coins earned while the game was away from the current store's stocked counters,
 * its on-duty staff and its chair count. Awake hooks FetchStaffsWorkHoursLeft to
 * StaffManager.OnXMLInited, and ComputeOfflineEarning returns 0 until that snapshot exists. The
 * estimate takes the lesser of a customer-throughput figure and the tip-raised value of all stock,
 * then scales it by EarningModifier. The sold-product count is written through the ref argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfflineEarningController : MonoBehaviour 
{
	/// <summary>
	/// Filled from the StaffSaveDatas keys, but read back by each entry's staffID.
	/// </summary>
	public static Dictionary<string, int> LastWorkRemaingTimes;



	public static float EarningModifier = 0.81f;

	/// <summary>
	/// These times are in seconds: their sum is inverted into a per-second customer rate.
	/// </summary>
	public static float AvgCustomerWalkTimeAtSmallestStore = 5;
	public static float CustomerWalkTimeToStoreSizeIncreaseRatio = 0.4f;
	public static float AvgCustomerWaitAtTableTime = 8;
	public static float AvgCustomerUseProductTime = 30;

	/// <summary>
	/// The number of tables one staff member can serve is interpolated between these two by speed
	/// level over the maximum speed level.
	/// </summary>
	public static int NumTablesCapableToServeAtMinSpeedLv = 3;
	public static int NumTablesCapableToServeAtMaxSpeedLv = 7;


	void Awake()
	{
		StaffManager.OnXMLInited += FetchStaffsWorkHoursLeft;
	}

	public static void FetchStaffsWorkHoursLeft()
	{
		LastWorkRemaingTimes = new Dictionary<string, int>();
		if(StaffManager.StaffSaveDatas != null)
		{
			foreach(KeyValuePair<string, StaffSaveData> entry in StaffManager.StaffSaveDatas)
			{
				LastWorkRemaingTimes[entry.Key] = entry.Value.workRemainingTime;
			}
		}
	}

	/// <summary>
	/// timeSpan is the away time, in the seconds the per-second rates use. Every early return of 0
	/// leaves numProductsSold unwritten.
	/// </summary>
	public static int ComputeOfflineEarning(float timeSpan, ref int numProductsSold)
	{
		if(LastWorkRemaingTimes == null)
		{
			Debug.LogWarning("Staff data not inited yet");
			return 0;
		}

		Store currentStore = Store.CurrentStore;
		
		// The snapshot holds each staff member's remaining work time as it stood on leaving (taken
		// at load and on pause), not as the away time has since reduced it.

		if(!currentStore.canOpenStore) return 0;
		if(currentStore.initialNumAvailableChairs == 0) return 0;
		if(currentStore.nonEmptyProductCounters.Count==0) return 0;
		if(StaffManager.StaffSaveDatas.Count==0) return 0;

		float avgCoinsEarnedPerHourPerDish = 0;
		float totalCoinsEarnedPerHour = 0;
		float totalCoinsEarnedPerDish = 0;
		
		int sampleNum = 0;
		int numProductsAvailable = 0;
		foreach(ProductCounter pc in currentStore.nonEmptyProductCounters)
		{
			if(pc.productPool != null && pc.productPool.quantity > 0)
			{
				// Products with no generic data are skipped and count toward neither the average
				// nor the stock.
				if(ProductSystem.GetProductGenericData(pc.productPool.product.productLifeCycleCategoryIndex, pc.productPool.product.productLifeCycleItemIndex) == null)
				{
					Debug.LogWarning("Product data not exist, ignore.");
					continue;
				}
				totalCoinsEarnedPerDish += ProductSystem.GetProductGenericData(
					pc.productPool.product.productLifeCycleCategoryIndex, 
					pc.productPool.product.productLifeCycleItemIndex).coinsEarnedPerDish;
				
				// Quantity times coins per dish is the value of all stock, which caps the earnings
				// below.
				totalCoinsEarnedPerHour += pc.productPool.quantity 
					* ProductSystem.GetProductGenericData(
						pc.productPool.product.productLifeCycleCategoryIndex, 
						pc.productPool.product.productLifeCycleItemIndex).coinsEarnedPerDish;
				
				sampleNum += pc.productPool.quantity;
				++numProductsAvailable;
			}
		}
		
		StaffAbilityLimitData tipsChanceLimit = StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsChance];
		StaffAbilityLimitData tipsQuantityLimit = StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsQuantityRatio];
		StaffAbilityLimitData speedLimit = StaffManager.StaffAbilityLimitDatas[StaffAbilityType.Speed];


		float staffTipRatio = 0;
		float numCustomerTableCanBeSserved = 0;
		
		int numStaffsOnDuty = 0;
		foreach(KeyValuePair<string, StaffSaveData> entry in StaffManager.StaffSaveDatas)
		{
			StaffSaveData ssd = entry.Value;
			if(ssd.isOnDuty)
			{
				if(!StaffManager.StaffDatasMap.ContainsKey(ssd.staffID))
				{
					Debug.LogWarning("Staff data not exist, ignore.");
					continue;
				}
				StaffData staffData = StaffManager.StaffDatasMap[ssd.staffID];
				StaffLvData currentStaffLvData = staffData.staffLvData[ssd.currentLv];
				// Each staff member's expected tip share is the tip-quantity ability times the
				// tip-chance ability.
				staffTipRatio += Staff.GetAbility(
					currentStaffLvData.bonusTips, tipsQuantityLimit) * Staff.GetAbility(currentStaffLvData.bonusTips, tipsChanceLimit);
				
				// The share of the away time this staff member was still working: 1800 remaining
				// over 3600 away gives 0.5, and any value above 1 is clamped to 1.
				float workRatio = Mathf.Clamp(LastWorkRemaingTimes[ssd.staffID] / timeSpan, 0, 1);
				// Example: speed 5 with maxLv 10 gives 3 + 4*5/10 = 5 tables, scaled by workRatio.
				numCustomerTableCanBeSserved += workRatio * (NumTablesCapableToServeAtMinSpeedLv 
					+ (NumTablesCapableToServeAtMaxSpeedLv - NumTablesCapableToServeAtMinSpeedLv) 
					* currentStaffLvData.speed / speedLimit.maxLv);
				
				++numStaffsOnDuty;
			}//if(ssd.isOnDuty)
		}//foreach(KeyValuePair<string, StaffSaveData> entry in StaffManager.StaffSaveDatas)
		float avgStaffTipRatio = numStaffsOnDuty > 0 ? staffTipRatio/numStaffsOnDuty : 0;
		avgCoinsEarnedPerHourPerDish = totalCoinsEarnedPerDish/numProductsAvailable*(1+avgStaffTipRatio);
		
		// The share of chairs the staff can cover, capped at 1: 5 tables over 10 chairs gives 0.5.
		float availableTable = Mathf.Min(numCustomerTableCanBeSserved / currentStore.initialNumAvailableChairs, 1);
		
		// Seat time per customer is use time plus wait time plus walk time, with walk time growing
		// with store area over Store.MinArea. At an area of twice MinArea: 30 + 8 + 5*1.4 = 45
		// seconds.
		float avgTimeOneCustomerOccupiedTable = AvgCustomerUseProductTime + AvgCustomerWaitAtTableTime 
			+ AvgCustomerWalkTimeAtSmallestStore*(1+CustomerWalkTimeToStoreSizeIncreaseRatio
				*(currentStore.storeData.numCols*currentStore.storeData.numRow
				-Store.MinArea)/Store.MinArea);
		
		float numCustomersSpawnedPerSecWhenAllStoreTableOccupied = 1f / avgTimeOneCustomerOccupiedTable;
		
		// The per-chair arrival rate from the store's generation rate, capped by how fast a table
		// can turn over.
		float currentMaxCustomerSpawnedPerSec = Mathf.Min(Store.CurrentStore.getCustomerGenerationPerMin(1) / 60f / currentStore.initialNumAvailableChairs, 
		                                                  numCustomersSpawnedPerSecWhenAllStoreTableOccupied);


		float numCustomerSpawnedPerSec = currentMaxCustomerSpawnedPerSec 
			* currentStore.initialNumAvailableChairs * availableTable;
		

		
		float totalCoinsEarnedPerHourMaxProduction = avgCoinsEarnedPerHourPerDish * numCustomerSpawnedPerSec;
		
		// Example: a throughput of 0.2 coins per second over 3600 seconds gives 720, but with
		// stock worth 500 and a 0.1 tip ratio, earnings stop at 550.
		float earnedCoins = Mathf.Min(totalCoinsEarnedPerHourMaxProduction * timeSpan, totalCoinsEarnedPerHour * (1 + avgStaffTipRatio));
		float adjustedEarnedCoins = EarningModifier * earnedCoins;
		// Example: 100 adjusted coins at 30 coins per dish gives ceil(3.33) = 4 products.
		numProductsSold = (int)Mathf.Ceil(adjustedEarnedCoins / avgCoinsEarnedPerHourPerDish);
		return (int)Mathf.Round(adjustedEarnedCoins);
	}
	

}
