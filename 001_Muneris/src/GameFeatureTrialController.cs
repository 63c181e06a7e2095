/*
 * Starts sales trials for two robot features, and only after all tutorials are finished.
 * Offline-reward and online-coin events are checked against thresholds and item ownership, and a
 * trial is started through FeatureTrialController. When a trial starts, its sales dialog is shown.
 * Awake also registers a host-player check with FeatureTrialController.
 */
using UnityEngine;
using System;

public class GameFeatureTrialController : FeatureTrialController
{
    private void Awake()
    {
        base.Awake();
        // isHostPlayer is passed as an extra condition, tied to GameData.IsHostPlayer.
        FeatureTrialController.SetAdditionalTrialCheck(new FeatureTrialController.boolDelegeate(isHostPlayer));
        
        addListeners();
    }

    private void OnDestroy()
    {
        removeListeners();
    }
    
    private void addListeners()
    {
        GenOfflineRewardSystem.OnOfflineRewardsCreated += new Action<int>(onOfflineRewardsCreated);
        CoinsRewardCreator.OnCreateOnlineCoins += new Action(onCreateOnlineCoins);
        FeatureTrialController.OnTrialStarted += new Action<FeatureTrial>(onTrialStarted);
    }

    private void removeListeners()
    {
        // A new delegate with the same target and method compares equal, so each -= removes the
        // handler added in addListeners.
        GenOfflineRewardSystem.OnOfflineRewardsCreated -= new Action<int>(onOfflineRewardsCreated);
        CoinsRewardCreator.OnCreateOnlineCoins -= new Action(onCreateOnlineCoins);
        FeatureTrialController.OnTrialStarted -= new Action<FeatureTrial>(onTrialStarted);
    }

    private void onTrialStarted(FeatureTrial trial)
    {
        switch (trial.featureID)
        {
            case "CoinRobot":
                {
                    TutorSystem.DisplaySalesDialog(trial.featureID);
                    break;
                }
            case "TrashRobot":
                {
                    TutorSystem.DisplaySalesDialog(trial.featureID);
                    break;
                }    
        }
    }

    private void onOfflineRewardsCreated(int num)
    {
        if (!TutorSystem.FinishedAllTutor())
            return;

        // Five or more offline rewards trigger the trash trial. The item must be neither owned nor
        // parked; "3_53_0" is category "3" with item "53_0", the same parts given to
        // GetNumParkingItems.
        if (num >= 5)
        {
            if (!InventorySystem.HaveStoreItem("3_53_0") && Store.GetNumParkingItems("3", "53_0") == 0)
            {
                FeatureTrialController.CheckAndStartTrial("TrashRobot");
            }
        }
    }

    private void onCreateOnlineCoins()
    {
        if(!TutorSystem.FinishedAllTutor())
            return;

        // Needs at least three bonus coins, and neither an owned nor a parked item "3_52_0".
        if (GameController.GetInstance().currentBonusCoin >= 3)
        {
            if (!InventorySystem.HaveStoreItem("3_52_0") && Store.GetNumParkingItems("3", "52_0") == 0)
            {
                FeatureTrialController.CheckAndStartTrial("CoinRobot");
            }
        }
    }

    private bool isHostPlayer()
    {
        return GameData.IsHostPlayer;
    }

    /// <summary>
    /// Only the two robot feature IDs meet the condition; any other ID gives false.
    /// </summary>
    protected override bool checkMeetCondition(string featureID)
    {
        switch (featureID)
        {
            case "TrashRobot":
                {
                    return true;
                }   
            case "CoinRobot":
                {                    
                    return  true;                     
                }            
        }
        return false;
    }
}
