/*
 * Drives one staff card. initSelection binds a StaffData, looks up its saved progress in
 * StaffManager.StaffSaveDatas, and fills in the level text, name, buttons, timers and ability
 * bars. ssd stays null for staff who are not hired, and every check method branches on that.
 * Update reruns checkTimer, checkRecover and restUpdate each frame, so timers count down live.
 * When a timer runs out, the card moves the staff to the next duty state through
 * StaffBookController. Button presses arrive through clickedSelectionBtn and are forwarded to
 * StaffBookController by type.
 */
using UnityEngine;

public class StaffSelection : MonoBehaviour
{
    public StaffAbilityBar speedBar;

    public StaffAbilityBar tipsBar;

    public StaffAbilityBar happinessBar;

    public StaffAbilityBar healthBar;

    public TextMesh levelText;

    public TextMesh staffNameText;

    public TextMesh dutyText;

    public TextMesh timerRemainAText;

    public TextMesh sleepingText;

    public TextMesh timerRemainBText;

    public TextMesh refillPriceText;

    public TextMesh trainPriceText;

    public TextMesh hirePriceText;

    public Renderer staffIcon;

    public Renderer remainingTimeIcon;

    public Renderer dutyIcon;

    public GameObject hireBtn;

    public GameObject refillPowerBtn;

    public GameObject trainBtn;

    public GameObject onDutyBtn;

    public GameObject wakeUpBtn;

    public GameObject sleepingTimer;

    public GameObject workingTimer;

    public GameObject restingTimer;

    public GameObject hireByCoinIcon;

    public GameObject hireByPCoinIcon;

    public GameObject trainByCoinIcon;

    public GameObject trainByPCoinIcon;

    public GameObject recoverByCoinIcon;

    public GameObject recoverByPCoinIcon;

    public GameObject preparingBlockPage;

    /// <summary>
    /// Zero-based index into currentStaffData.staffLvData; the player sees this value plus one.
    /// </summary>
    public int currentStaffLv;

    /// <summary>
    /// Index of the level the bars preview; initSelection clamps it to the last index of
    /// staffLvData.
    /// </summary>
    public int nextStaffLv;

    /// <summary>
    /// Saved progress for the bound staff; null means this staff has not been hired.
    /// </summary>
    public StaffSaveData ssd;

    public StaffData currentStaffData;

    /// <summary>
    /// When true, initSelection leaves the preparing block page alone instead of hiding it.
    /// </summary>
    public bool isPreparing;

    /// <summary>
    /// Materials swapped onto dutyIcon by checkDuty.
    /// </summary>
    public Material onDutyMat;
    public Material offDutyMat;

    public void initSelection(StaffData sd)
    {
        // displayNextLevel decides whether the bars show a next-level preview, and isMaxLevel
        // switches the level text to "Max Level".
        var displayNextLevel = true;
        var isMaxLevel = false;

        currentStaffLv  = 0;
        nextStaffLv     = 0;

        currentStaffData        = sd;

        ssd = null;

        // Hired staff preview one level up. Example: with 3 levels and currentLv 1, nextStaffLv is
        // 2 and the preview shows. With currentLv 2, nextStaffLv would be 3, so it is clamped back
        // to 2 and the card shows max level with no preview.
        if(StaffManager.StaffSaveDatas.ContainsKey(sd.staffID)){
            ssd = StaffManager.StaffSaveDatas[sd.staffID];
            currentStaffLv = ssd.currentLv;
            nextStaffLv = currentStaffLv + 1;
            
            if (nextStaffLv > sd.staffLvData.Length - 1){
                nextStaffLv = sd.staffLvData.Length - 1;
                displayNextLevel = false;
                isMaxLevel = true;
            }

        }else{
            // Unhired staff with a single level are shown as max level. Otherwise they show Level
            // 1 with no preview. Both indices stay 0 either way.
            if (sd.staffLvData.Length == 1){
                isMaxLevel = true;
                displayNextLevel = false;
            }else{
                currentStaffLv = 0;
                nextStaffLv = 0;
                displayNextLevel = false;
            }
        }

        if(!isMaxLevel){
            // Example: index 0 is shown as "Level 1".
            levelText.text = "Level " + (currentStaffLv + 1);
        }else{
            levelText.text = "Max\nLevel";    
        }
        
        staffNameText.text = sd.staffName;

        // These calls read ssd and currentStaffData, so they must come after the lookup above.
        checkHire();
        checkRecover();
        checkTrain();
        checkDuty();
        checkTimer();

        // Each bar reads staffLvData at currentStaffLv and nextStaffLv, so both indices must
        // already be set.
        updateSpeedBar(displayNextLevel);
        updateTipsBar(displayNextLevel);
        updateHappyBar(displayNextLevel);
        updateHealthBar(displayNextLevel);

        if(!isPreparing){
            switchBlockPage(false);
        }
    }

    /// <summary>
    /// Unhired staff show no duty text and use the off-duty material.
    /// </summary>
    void checkDuty(){
        if(ssd == null){
            dutyText.text = string.Empty;
            dutyIcon.material = offDutyMat;
        }else{
            if (ssd.isOnDuty){
                dutyText.text = "ON DUTY";
                dutyIcon.material = onDutyMat;
            }else{
                dutyText.text = "OFF DUTY";
                dutyIcon.material = offDutyMat;
            }
        }
        
    }

    /// <summary>
    /// For each duty state, this activates one of the three timer objects, sets the wake-up button,
    /// and picks which of the two remaining-time texts is visible. Both texts get the same string;
    /// only visibility differs. It also picks the thumbnail: the sleep thumbnail is used only in
    /// the Sleeping state.
    /// </summary>
    void checkTimer(){
        var thumbnailPath = string.Empty;
        if(ssd != null){
            float remainingTime = 0;
            if (ssd.staffDutyState == StaffDutyState.Working){
                sleepingTimer.SetActiveRecursively(false);
                restingTimer.SetActiveRecursively(false);
                workingTimer.SetActiveRecursively(true);
                wakeUpBtn.SetActiveRecursively(false);

                // A negative result means the work period has ended. The display is clamped to 0
                // and the staff is moved to Sleeping.
                remainingTime = TimeManager.GetRemainingTime(ssd.workFinishTime);

                if(remainingTime < 0){
                    remainingTime = 0;
                    StaffBookController.ChangeStaffDutyStats(currentStaffData, StaffDutyState.Sleeping, false);
                }

                timerRemainAText.gameObject.SetActiveRecursively(true);
                timerRemainBText.gameObject.SetActiveRecursively(false);

                timerRemainAText.text = TimeUtils.GetHoursMinsString(remainingTime);
                timerRemainBText.text = TimeUtils.GetHoursMinsString(remainingTime);

                thumbnailPath = currentStaffData.normalThumbnailPath;
                
            }else if (ssd.staffDutyState == StaffDutyState.ResttingAndRecoverPower){
                sleepingTimer.SetActiveRecursively(false);
                restingTimer.SetActiveRecursively(true);
                workingTimer.SetActiveRecursively(false);
                wakeUpBtn.SetActiveRecursively(false);
                thumbnailPath = currentStaffData.normalThumbnailPath;
            }else if (ssd.staffDutyState == StaffDutyState.Sleeping) {
                sleepingTimer.SetActiveRecursively(true);
                workingTimer.SetActiveRecursively(false);
                restingTimer.SetActiveRecursively(false);
                wakeUpBtn.SetActiveRecursively(false);

                // Once the rest time passes, on-duty staff move to WaitWakeUp and off-duty staff
                // move to FullPowerAndOffDuty.
                remainingTime = TimeManager.GetRemainingTime(ssd.restFinishTime);

                if(remainingTime < 0){
                    remainingTime = 0;
                    if(ssd.isOnDuty){
                        StaffBookController.ChangeStaffDutyStats(currentStaffData, StaffDutyState.WaitWakeUp, false);                        
                    }else{
                        StaffBookController.ChangeStaffDutyStats(currentStaffData, StaffDutyState.FullPowerAndOffDuty, false);
                    }
                }

                timerRemainAText.gameObject.SetActiveRecursively(false);
                timerRemainBText.gameObject.SetActiveRecursively(true);

                timerRemainAText.text = TimeUtils.GetHoursMinsString(remainingTime);
                timerRemainBText.text = TimeUtils.GetHoursMinsString(remainingTime);

                thumbnailPath = currentStaffData.sleepThumbnailPath;

                sleepingText.text = "Sleeping";
            } else if (ssd.staffDutyState == StaffDutyState.WaitWakeUp) {
                sleepingTimer.SetActiveRecursively(true);
                workingTimer.SetActiveRecursively(false);
                restingTimer.SetActiveRecursively(false);
                // The wake-up button appears only for staff who are on duty.
                wakeUpBtn.SetActiveRecursively(ssd.isOnDuty);

                remainingTime = TimeManager.GetRemainingTime(ssd.restFinishTime);

                // Once the rest time passes, only off-duty staff move on to full power; on-duty
                // staff keep waiting for the wake-up button.
                if(remainingTime < 0){
                    remainingTime = 0;
                    if(!ssd.isOnDuty){
                        StaffBookController.ChangeStaffDutyStats(currentStaffData, StaffDutyState.FullPowerAndOffDuty, false);                        
                    }
                }

                timerRemainAText.gameObject.SetActiveRecursively(true);
                timerRemainBText.gameObject.SetActiveRecursively(false);

                timerRemainAText.text = TimeUtils.GetHoursMinsString(remainingTime);
                timerRemainBText.text = TimeUtils.GetHoursMinsString(remainingTime);

                thumbnailPath = currentStaffData.normalThumbnailPath;
                sleepingText.text = string.Empty;
            }else if (ssd.staffDutyState == StaffDutyState.FullPowerAndOffDuty) {
                sleepingTimer.SetActiveRecursively(false);
                workingTimer.SetActiveRecursively(false);
                restingTimer.SetActiveRecursively(true);
                wakeUpBtn.SetActiveRecursively(false);
                thumbnailPath = currentStaffData.normalThumbnailPath;
            }
            staffIcon.material.mainTexture = Resources.Load(thumbnailPath) as Texture;  
        }else{
            // Unhired staff get the sleeping timer object with empty text and the normal
            // thumbnail.
            thumbnailPath = currentStaffData.normalThumbnailPath;
            timerRemainAText.gameObject.SetActiveRecursively(true);
            timerRemainBText.gameObject.SetActiveRecursively(false);

            timerRemainAText.text = string.Empty;
            timerRemainBText.text = string.Empty;
            sleepingTimer.SetActiveRecursively(true);
            workingTimer.SetActiveRecursively(false);
            restingTimer.SetActiveRecursively(false);
            wakeUpBtn.SetActiveRecursively(false);
            sleepingText.text = string.Empty;
        }

        // Loads the thumbnail chosen above from Resources and applies it to the staff icon.
        staffIcon.material.mainTexture = Resources.Load(thumbnailPath) as Texture;   
    }

    /// <summary>
    /// Training is offered only to hired staff below the last level.
    /// </summary>
    void checkTrain(){
        trainBtn.SetActiveRecursively(ssd != null);

        if(ssd != null){
            if (ssd.currentLv < currentStaffData.staffLvData.Length-1){
                trainBtn.SetActiveRecursively(true);
                // Currency and price come from the current level's entry. Example: at index 1 of 3
                // levels, entry 1's upgradePrice is shown. A currency other than basic or premium
                // leaves both icons as they were.
                if (currentStaffData.staffLvData[ssd.currentLv].currencyType == CurrencyType.BasicCoin){
                    trainByCoinIcon.SetActiveRecursively(true);
                    trainByPCoinIcon.SetActiveRecursively(false);
                }else if (currentStaffData.staffLvData[ssd.currentLv].currencyType == CurrencyType.PremiumCoin){
                    trainByCoinIcon.SetActiveRecursively(false);
                    trainByPCoinIcon.SetActiveRecursively(true);
                }

                trainPriceText.text = currentStaffData.staffLvData[ssd.currentLv].upgradePrice.ToString();
            }else{
                trainBtn.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Sets up the refill button. It is hidden for unhired staff and for staff in the WaitWakeUp or
    /// FullPowerAndOffDuty state.
    /// </summary>
    void checkRecover(){
        refillPowerBtn.SetActiveRecursively(ssd != null);

        if(ssd != null && ssd.staffDutyState != StaffDutyState.FullPowerAndOffDuty){
            var remainingPrice = StaffBookController.RecoverPrice(currentStaffData);

            // The lowest price at which refilling is still offered. Example: basic-coin
            // recoverPrice 100 gives 100 / 5 = 20 by integer division; premium currency always
            // gives 5.
            var minPrice = 0;
            if (currentStaffData.recoverCurrenyType == CurrencyType.BasicCoin){
                minPrice = currentStaffData.recoverPrice / 5;
            }else if (currentStaffData.recoverCurrenyType == CurrencyType.PremiumCoin){
                minPrice = 5;
            }

            // While sleeping or resting, any remaining price keeps the button visible.
            if (ssd.staffDutyState == StaffDutyState.Sleeping
                || ssd.staffDutyState == StaffDutyState.ResttingAndRecoverPower){
                minPrice = 0;
            }

            if (ssd.staffDutyState != StaffDutyState.WaitWakeUp){
                 // When the remaining recovery price falls below the minimum, the button is hidden
                 // instead of offering a cheap refill.
                 if (remainingPrice < minPrice && ssd.staffDutyState != StaffDutyState.Sleeping){
                     refillPowerBtn.SetActiveRecursively(false);
                 }else{
                     refillPowerBtn.SetActiveRecursively(true);
                     refillPriceText.text = remainingPrice.ToString();
                     
                     if (currentStaffData.recoverCurrenyType == CurrencyType.BasicCoin){
                         recoverByCoinIcon.SetActiveRecursively(true);
                         recoverByPCoinIcon.SetActiveRecursively(false);
                     }else if (currentStaffData.recoverCurrenyType == CurrencyType.PremiumCoin){
                         recoverByCoinIcon.SetActiveRecursively(false);
                         recoverByPCoinIcon.SetActiveRecursively(true);
                     }
                 }
            }else{
                refillPowerBtn.SetActiveRecursively(false);
            }
        }else{
            refillPowerBtn.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Only unhired staff show the hire button, with the staff's currency icon and hirePrice.
    /// </summary>
    void checkHire(){
        if (ssd == null){
            hireBtn.SetActiveRecursively(true);

            if (currentStaffData.currencyType == CurrencyType.BasicCoin){
                hireByCoinIcon.SetActiveRecursively(true);
                hireByPCoinIcon.SetActiveRecursively(false);
            }else if (currentStaffData.currencyType == CurrencyType.PremiumCoin){
                hireByCoinIcon.SetActiveRecursively(false);
                hireByPCoinIcon.SetActiveRecursively(true);
            }

            hirePriceText.text = currentStaffData.hirePrice.ToString();
        }else{
            hireBtn.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Each of the four bar updates passes the ability value at the current and next level indices.
    /// A false third argument tells the bar not to show the preview.
    /// </summary>
    void updateSpeedBar(bool displayNextLevel){
        if(displayNextLevel){
            speedBar.initBar(currentStaffData.staffLvData[currentStaffLv].speed, currentStaffData.staffLvData[nextStaffLv].speed);    
        }else{
            speedBar.initBar(currentStaffData.staffLvData[currentStaffLv].speed, currentStaffData.staffLvData[nextStaffLv].speed, false);    
        }
        
    }

    void updateTipsBar(bool displayNextLevel){
        if(displayNextLevel){
            tipsBar.initBar(currentStaffData.staffLvData[currentStaffLv].bonusTips, currentStaffData.staffLvData[nextStaffLv].bonusTips);    
        }else{
            tipsBar.initBar(currentStaffData.staffLvData[currentStaffLv].bonusTips, currentStaffData.staffLvData[nextStaffLv].bonusTips, false);    
        }
    }

    void updateHappyBar(bool displayNextLevel){
        if(displayNextLevel){
            happinessBar.initBar(currentStaffData.staffLvData[currentStaffLv].bonusHappiness, currentStaffData.staffLvData[nextStaffLv].bonusHappiness);        
        }else{
            happinessBar.initBar(currentStaffData.staffLvData[currentStaffLv].bonusHappiness, currentStaffData.staffLvData[nextStaffLv].bonusHappiness, false);        
        }
        
    }

    void updateHealthBar(bool displayNextLevel){
        if(displayNextLevel){
            healthBar.initBar(currentStaffData.staffLvData[currentStaffLv].health, currentStaffData.staffLvData[nextStaffLv].health);            
        }else{
            healthBar.initBar(currentStaffData.staffLvData[currentStaffLv].health, currentStaffData.staffLvData[nextStaffLv].health, false);            
        }
    }

    /// <summary>
    /// The sound plays before the tutorial check. A duty press still clicks while tutorials remain,
    /// but it changes nothing.
    /// </summary>
    public void clickedSelectionBtn(StaffSelectionBtnType ssbt){
        switch(ssbt){
            case StaffSelectionBtnType.Duty:
                AudioController.PlayOneShot(AudioController.BUTTON_SWITCH);

                if (!TutorSystem.FinishedAllTutor()){
                    return;
                }
                switchDuty();
                break;
            case StaffSelectionBtnType.Hire:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
                hireStaff();
                break;
            case StaffSelectionBtnType.Recover:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
                recoverStaff();
                break;
            case StaffSelectionBtnType.Train:
                AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
                trainStaff();
                break;
            case StaffSelectionBtnType.WakeUp:
                AudioController.PlayOneShot(AudioController.BUTTON_WAKEUP);
                wakeupStaff();
                break;
        }
    }

    /// <summary>
    /// This and the wrappers below only pass currentStaffData to the matching StaffBookController
    /// call.
    /// </summary>
    void switchDuty(){
        StaffBookController.ClickedDuty(currentStaffData);
    }

    void hireStaff(){
        StaffBookController.HireStaff(currentStaffData);
    }

    void recoverStaff(){
        StaffBookController.RecoverStaff(currentStaffData);
    }

    void trainStaff(){
        StaffBookController.TrainStaff(currentStaffData);
    }

    void wakeupStaff(){
        StaffBookController.WakeUpStaff(currentStaffData);
    }

    /// <summary>
    /// Base working seconds shared by all staff. Each health point adds workSecPerHealth on top of
    /// it.
    /// </summary>
    int staffBaseWorkingTime(){
        return StaffManager.staffBaseWorkingTime();
    }

    /// <summary>
    /// Shows how much work time has been regained during recovery. Full power shows the full
    /// working time.
    /// </summary>
    void restUpdate(){
        float remainingTime = 0.0f;

        if(ssd != null && ssd.staffDutyState == StaffDutyState.ResttingAndRecoverPower){
            // travelWorkTime is the work time regained per second of rest. The result simplifies
            // to totalWorkTime minus restRemainTime times that rate; workRemainingTime cancels
            // out. Example: base 3600 plus health 10 × 60 gives 4200. With recoverNeedSec 600 the
            // rate is 7, and with 300 s of rest left the card shows 4200 − 2100 = 2100.
            var totalWorkTime = staffBaseWorkingTime() + (currentStaffData.staffLvData[ssd.currentLv].health * currentStaffData.workSecPerHealth);
            var travelWorkTime = (float)totalWorkTime / (float)currentStaffData.recoverNeedSec;
            var restRemainTime = TimeManager.GetRemainingTime(ssd.restFinishTime);
            var travelOneRestTime = totalWorkTime - ssd.workRemainingTime - (restRemainTime * travelWorkTime);
            remainingTime = ssd.workRemainingTime + travelOneRestTime;

            // This happens only after restFinishTime has passed (restRemainTime below zero). The
            // value is capped at the full time, and the staff is told to finish resting.
            if(remainingTime > totalWorkTime){
                remainingTime = totalWorkTime;
                StaffBookController.FinishResting(currentStaffData, false);
            }

            // Active state is changed only when it differs, which avoids calling
            // SetActiveRecursively on every frame.
            if(!timerRemainAText.gameObject.active){
                timerRemainAText.gameObject.SetActiveRecursively(true);
            }

            if(timerRemainBText.gameObject.active){
                timerRemainBText.gameObject.SetActiveRecursively(false);
            }

            timerRemainAText.text = TimeUtils.GetHoursMinsString(remainingTime);
            timerRemainBText.text = TimeUtils.GetHoursMinsString(remainingTime);
            
        }else if(ssd != null && ssd.staffDutyState == StaffDutyState.FullPowerAndOffDuty){
            // A staff at full power shows the complete working time for its current level.
            remainingTime = staffBaseWorkingTime() + (currentStaffData.staffLvData[ssd.currentLv].health * currentStaffData.workSecPerHealth);
            if(!timerRemainAText.gameObject.active){
                timerRemainAText.gameObject.SetActiveRecursively(true);
            }

            if(timerRemainBText.gameObject.active){
                timerRemainBText.gameObject.SetActiveRecursively(false);
            }

            timerRemainAText.text = TimeUtils.GetHoursMinsString(remainingTime);
            timerRemainBText.text = TimeUtils.GetHoursMinsString(remainingTime);
        }

    }

    /// <summary>
    /// restUpdate runs last, so its text for the resting and full-power states wins over anything
    /// checkTimer left.
    /// </summary>
    void Update(){
        checkTimer();
        checkRecover();
        restUpdate();
    }

    /// <summary>
    /// A card whose GameObject is inactive ignores the call and leaves the block page unchanged.
    /// </summary>
    public void switchBlockPage(bool isOn){
        if(gameObject.active){
            preparingBlockPage.SetActiveRecursively(isOn);
        }
    }

    


}
