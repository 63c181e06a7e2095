/*
 * Drives the staff book dialog, whose pages fill the StaffSelection cards from
 * StaffManager.StaffDatas in table order. Every static entry point goes through _Instance, which
 * Awake sets, so the book's object must have woken before any of them is called. Each staff action
 * checks the staff's state, charges through pay, changes the save through StaffManager, and then
 * redraws the open page. Opening, closing, recovering and waking a staff also advance tutorial
 * steps.
 */
using UnityEngine;

/// <summary>
/// The staff book: pages of StaffSelection cards, one per staff in the table, and the actions their
/// buttons call (hire, train, recover, wake up, duty), which pay and then change the staff's save.
/// </summary>
public class StaffBookController : MonoBehaviour
{
	public GameObject staffBook;
	public StaffSelection[] staffSelections;
	public GameObject previousPage;
	public GameObject nextPage;
	public TextMesh pageText;

	public int currentPage;

	/// <summary>
	/// Only RefreshStaffBook checks this for null before using it.
	/// </summary>
	private static StaffBookController _Instance;

	void Awake()
	{
		_Instance = this;
		// The book starts hidden; initStaffBook is what shows it.
		staffBook.SetActiveRecursively(false);
	}

	#region book
	public static void initStaffBook()
	{
		initStaffBook(string.Empty);
	}

	/// <summary>
	/// Opens the book on the page holding staffID (or on the page last shown).
	/// </summary>
	public static void initStaffBook(string staffID)
	{
		// With 4 cards per page, a staff at table index 9 lands on page 9 / 4 = 2, the third page.
		// An unknown or empty ID gives -1, so the last page shown is kept.
		int index = StaffManager.StaffDatas.FindIndex(sd => sd.staffID == staffID);
		if(index >= 0)
		{
			_Instance.currentPage = index / _Instance.staffSelections.Length;
		}

		// The book is registered with GameController only when it is being shown, so opening it
		// again while it is open does not add it twice.
		if(!_Instance.staffBook.active)
		{
			_Instance.staffBook.SetActiveRecursively(true);
			GameController.AddDialog(_Instance.staffBook);
		}
		_Instance.showPage();

		// Only the first tutorial step still needed is finished. The upgrade tips appear only once
		// every tutorial is done.
		if(TutorSystem.checkNeedTutor(7))
		{
			TutorSystem.FinishedTutorStep(7);
		}
		else if(TutorSystem.checkNeedTutor(15))
		{
			TutorSystem.FinishedTutorStep(15);
		}
		else if(TutorSystem.FinishedAllTutor())
		{
			TutorSystem.ShowGameTips(TipsType.StaffUpgradeTips);
		}
	}

	public static void CloseStaffBook()
	{
		_Instance.staffBook.SetActiveRecursively(false);
		GameController.DeductDialog(_Instance.staffBook);

		if(TutorSystem.checkNeedTutor(8))
		{
			TutorSystem.FinishedTutorStep(8);
		}
		else if(TutorSystem.checkNeedTutor(17))
		{
			TutorSystem.FinishedTutorStep(17);
			GameController.FinishTutorSetting();
		}
	}

	public static void ChangePage(int step)
	{
		// Ceiling division: 9 staff on 4 cards gives (9 + 3) / 4 = 3 pages. Max(1) keeps one page
		// for an empty table, so the clamp's upper bound never drops below 0.
		int numPages = Mathf.Max(1, (StaffManager.StaffDatas.Count + _Instance.staffSelections.Length - 1) / _Instance.staffSelections.Length);
		_Instance.currentPage = Mathf.Clamp(_Instance.currentPage + step, 0, numPages - 1);
		_Instance.showPage();
	}

	private void showPage()
	{
		int numPages = Mathf.Max(1, (StaffManager.StaffDatas.Count + staffSelections.Length - 1) / staffSelections.Length);
		// The page is clamped again because the table may have shrunk since currentPage was set.
		currentPage = Mathf.Clamp(currentPage, 0, numPages - 1);

		for(int i = 0; i < staffSelections.Length; i++)
		{
			// Page 1, card 2, with 4 cards per page gives table index 6. Cards past the end of the
			// table are hidden.
			int index = currentPage * staffSelections.Length + i;
			bool hasStaff = index < StaffManager.StaffDatas.Count;
			staffSelections[i].gameObject.SetActiveRecursively(hasStaff);
			if(hasStaff)
			{
				staffSelections[i].initSelection(StaffManager.StaffDatas[index]);
			}
		}

		// Each arrow is hidden on the page where it could not turn.
		previousPage.SetActiveRecursively(currentPage > 0);
		nextPage.SetActiveRecursively(currentPage < numPages - 1);
		if(pageText)
		{
			pageText.text = (currentPage + 1) + "/" + numPages;
		}
	}

	/// <summary>
	/// Redraws the open cards after a staff's level, duty or power changed.
	/// </summary>
	public static void RefreshStaffBook()
	{
		if(_Instance && _Instance.staffBook.active)
		{
			_Instance.showPage();
		}
	}
	#endregion

	#region staff actions
	public static void ChangeStaffDutyStats(StaffData sd, StaffDutyState ss, bool refresh)
	{
		StaffManager.ChangeDutyState(sd.staffID, ss);
		if(refresh)
		{
			RefreshStaffBook();
		}
	}

	public static void FinishResting(StaffData sd, bool refresh)
	{
		ChangeStaffDutyStats(sd, StaffDutyState.FullPowerAndOffDuty, refresh);
	}

	/// <summary>
	/// recoverPrice for an empty power bar, less in proportion to the power left: a working or resting
	/// staff pays for the work time missing, a sleeping one for the sleep time left.
	/// </summary>
	public static int RecoverPrice(StaffData sd)
	{
		StaffSaveData ssd = StaffManager.StaffSaveDatas[sd.staffID];
		float total = StaffManager.TotalWorkTime(sd, ssd.currentLv);
		float missing = 0;

		switch(ssd.staffDutyState)
		{
			case StaffDutyState.Working:
				// Work time left over the full work time is the power left. For example, 150 s
				// left of 600 s gives missing = 0.75.
				missing = 1 - TimeManager.GetRemainingTime(ssd.workFinishTime) / total;
				break;
			case StaffDutyState.ResttingAndRecoverPower:
				missing = 1 - StaffManager.RestedWorkTime(sd, ssd) / total;
				break;
			case StaffDutyState.Sleeping:
				// Any other duty state leaves missing at 0, so recovery is free in those states.
				missing = TimeManager.GetRemainingTime(ssd.restFinishTime) / sd.recoverNeedSec;
				break;
		}

		// With recoverPrice 10 and missing 0.75, the price is Ceil(7.5) = 8. The clamp holds the
		// price within 0 to recoverPrice once a timer has passed and its remaining time turns
		// negative.
		return Mathf.CeilToInt(sd.recoverPrice * Mathf.Clamp01(missing));
	}

	public static void HireStaff(StaffData sd)
	{
		// An already-hired staff returns before pay runs, so nothing is charged.
		if(StaffManager.StaffSaveDatas.ContainsKey(sd.staffID) || !pay(sd.currencyType, sd.hirePrice))
		{
			return;
		}

		StaffManager.HireStaff(sd.staffID);
		FlurryController.LogEvent("Hire Staff", "Staff", sd.staffName);
		RefreshStaffBook();
		TutorSystem.ShowGameTips(TipsType.HireStaffTips);
	}

	public static void TrainStaff(StaffData sd)
	{
		StaffSaveData ssd = StaffManager.StaffSaveDatas[sd.staffID];
		// The last level has no upgrade. The price is read from the current level's entry.
		if(ssd.currentLv >= sd.staffLvData.Length - 1)
		{
			return;
		}

		StaffLvData lv = sd.staffLvData[ssd.currentLv];
		if(!pay(lv.currencyType, lv.upgradePrice))
		{
			return;
		}

		StaffManager.TrainStaff(sd.staffID);
		FlurryController.LogEvent("Train Staff", "Staff", sd.staffName);
		RefreshStaffBook();
	}

	public static void RecoverStaff(StaffData sd)
	{
		if(!pay(sd.recoverCurrenyType, RecoverPrice(sd)))
		{
			return;
		}

		StaffManager.RecoverStaff(sd.staffID);
		FlurryController.LogEvent("Recover Staff", "Staff", sd.staffName);
		finishWakeUpTutor();
		RefreshStaffBook();
	}

	public static void WakeUpStaff(StaffData sd)
	{
		StaffSaveData ssd = StaffManager.StaffSaveDatas[sd.staffID];
		// A staff is woken only when it waits to wake up and is on duty.
		if(ssd.staffDutyState != StaffDutyState.WaitWakeUp || !ssd.isOnDuty)
		{
			return;
		}

		StaffManager.WakeUpStaff(sd.staffID);
		finishWakeUpTutor();
		RefreshStaffBook();
	}

	public static void ClickedDuty(StaffData sd)
	{
		StaffSaveData ssd;
		if(StaffManager.StaffSaveDatas.TryGetValue(sd.staffID, out ssd))
		{
			StaffManager.SetStaffOnDuty(sd.staffID, !ssd.isOnDuty, true);
			RefreshStaffBook();
		}
	}

	private static void finishWakeUpTutor()
	{
		if(TutorSystem.checkNeedTutor(16))
		{
			TutorSystem.FinishedTutorStep(16);
		}
	}

	/// <summary>
	/// Spends the price, or shows the dialog for the missing coins (the shop for premium coins).
	/// </summary>
	private static bool pay(CurrencyType ct, int price)
	{
		if(GameController.SpendCoins(ct, price))
		{
			return true;
		}

		if(ct == CurrencyType.BasicCoin)
		{
			// For example, a price of 100 with 60 basic coins passes 40, the amount short, to the
			// dialog.
			GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, price - GameData.CurrentPlayerData.basicCoins);
		}
		else
		{
			GameController.ShowManagePanel(GameDialogPanelType.PurchaseDialog);
		}
		return false;
	}
	#endregion
}
