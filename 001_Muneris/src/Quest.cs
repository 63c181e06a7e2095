/*
 * Serializable quest record: the keys that match game events (type, subType, targetID), a player
 * level range, step progress and a reward list. It also has helpers that turn steps into a
 * progress fraction and find rewards by reward type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class Quest : IComparable
{
	public string ID;
	public string type;
	
	//could be UID of, ex: dish, ingredient
	public string subType;
	
	//use when need target ID, ex: 'shrimp tempura', not sub ex: 'shrimp'
	public string targetID;
	public int minLV;
	public int maxLV;
	public string desc;
	public int numCompletedSteps;
	public int totalSteps = 1;
	
	public int numCompletedTimes;
	public List<RewardData> rewards;
	public bool canBeCompletedOnceOnly;
	public bool isActive;
	
	/// <summary>
	/// Orders quests by ID with string.Compare. A null argument sorts before this quest (returns
	/// 1). Example: this.ID "b" against another quest's "a" gives 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null) return 1;
		if (string.Compare(((Quest)obj).ID, this.ID) > 0)
			return -1;
		else if (string.Compare(((Quest)obj).ID, this.ID) == 0)
			return 0;
		else return 1;	
	}
	
	/// <summary>
	/// Fraction of steps done as a float. With the default totalSteps of 1, one completed step
	/// gives 1.0; 3 of 5 gives 0.6.
	/// </summary>
	public float getProgress()
	{
		return (float)numCompletedSteps / (float)totalSteps;
	}
	
	public void reset()
	{
		numCompletedSteps = 0;
	}
	
	public bool isLvInRange(int lv)
	{
		return (lv >= minLV && lv <= maxLV);
	}
	
	/// <summary>
	/// Linear scan comparing rewardType exactly. In all three lookups the first matching reward
	/// wins.
	/// </summary>
	public bool containsRewardType(string type)
	{
		for(int i = 0; i < rewards.Count; i++)
		{
			if(rewards[i].rewardType == type)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first matching amount, or -1 when no reward has that type. QuestViewController
	/// checks containsRewardType before calling this.
	/// </summary>
	public float getRewardAmount(string type)
	{
		for(int i = 0; i < rewards.Count; i++)
		{
			if(rewards[i].rewardType == type)
			{
				return rewards[i].amount;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns the matching RewardData object itself, or null when absent.
	/// </summary>
	public RewardData getTargetReward(string type)
	{
		for(int i = 0; i < rewards.Count; i++)
		{
			if(rewards[i].rewardType == type)			
				return rewards[i];
		}
		
		return null;		
	}
}
