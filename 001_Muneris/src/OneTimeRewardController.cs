/*
 * Grants each reward at most once per index by writing a marker file named from that index under
 * the document root; an existing file means the reward was already given. GiveTimedRewards grants
 * every stored reward whose start time has passed. Inside the window it grants the full amount and
 * message; after the window it grants a scaled amount and the expiry message, but only when
 * expiryRewardRatio is above 0. AddTimedReward appends a reward and saves the list.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;

public class TimedReward
{
	public string index;
	public CurrencyType currencyType;
	public int amount;
	public string msg;
	public string msg_expiry;
	public DateTime rewardStartTime;
	public DateTime rewardEndTime;
	/// <summary>
	/// The fraction of amount given once rewardEndTime has passed; 0 or less gives nothing after
	/// expiry.
	/// </summary>
	public float expiryRewardRatio;

	public TimedReward()
	{
		
	}

	public TimedReward(string index, CurrencyType currencyType, int amount, string msg, string msg_expiry, DateTime rewardStartTime, DateTime rewardEndTime, float expiryRewardRatio)
	{
		this.index = index;
		this.currencyType = currencyType;
		this.amount = amount;
		this.msg = msg;
		this.msg_expiry = msg_expiry;
		this.rewardStartTime = rewardStartTime;
		this.rewardEndTime = rewardEndTime;
		this.expiryRewardRatio = expiryRewardRatio;
	}

}

public class OneTimeRewardController
{
	public static void AwardLatestReward(string index, CurrencyType ct, int amount, string msg)
	{
		string filePath = CrossPlatformManager.DocumentRoot() + "RData" + index + ".xml";
		if(!File.Exists(filePath))
		{
			try{
			      StreamWriter sw;
			      // Only the file's existence is checked later; its contents are written
			      // encrypted.
			      string encrypted = SecurityUtils.Encrypt("ITISAREWARDDONTERASETHIS!CONGRATULATIONS!0");
			      sw = new StreamWriter(filePath, false, Encoding.UTF8);
			      sw.WriteLine (encrypted);
			      sw.Flush();
			      sw.Close();
				// The marker is written before this check, so on a first login the reward is
				// recorded as given without adding coins.
				if(GameData.GameStatisticsDatas.numOfLoggedIn > 1)
				{
					GameController.AddCoins(ct, amount);
					GameController.ShowManagePanel(GameDialogPanelType.NoticeBoard, msg);
				}
			}catch(Exception e){
				Debug.Log("Error at saving file: " + e.Message);
			}
		}
	}

	public static void GiveTimedRewards()
	{
		if(GameData.TimedRewardDatas != null)
		{
			foreach(TimedReward reward in GameData.TimedRewardDatas)
			{
				// A reward whose start time is still ahead is skipped and can be granted on a
				// later call.
				if(TimeManager.GetCurrentDateTime() >= reward.rewardStartTime)
				{
					if(TimeManager.GetCurrentDateTime() <= reward.rewardEndTime)
					{
						AwardLatestReward(reward.index, reward.currencyType, reward.amount, reward.msg);
					}
					else if(reward.expiryRewardRatio > 0)
					{
						// Example: amount 100 with ratio 0.5 grants 50.
						AwardLatestReward(reward.index, reward.currencyType, Mathf.RoundToInt(reward.amount * reward.expiryRewardRatio), reward.msg_expiry);
					}
				}
			}
		}
	}

	public static void AddTimedReward(TimedReward reward)
	{
		GameData.TimedRewardDatas.Add(reward);
		GameData.SaveTimedRewardData();
	}


}
