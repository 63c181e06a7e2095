/*
 * One reward: a type string, an amount, and extra info that item rewards use as an item key.
 */
using UnityEngine;

[System.Serializable]
public class RewardData
{
	public string rewardType;
	public float amount;
	public string additionalInfo;
}
