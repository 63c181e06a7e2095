/*
 * Drives the quest dialog UI. It subscribes to QuestSystem's static events in Start and
 * unsubscribes in OnDestroy. It rebuilds a three-slot array of active quests indexed by quest
 * group order and pushes each slot into the matching quest bar. Buttons route through clickedBtn,
 * and static OpenQuest and confirmRefreshQuest reach the single instance kept in _Instance.
 * Refreshing asks for a yes/no confirmation first; coins are spent only in the confirm callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestDialogViewController : MonoBehaviour
{
	public QuestViewController displayCompleteQuest;
	public TextMesh refreshPriceText;
	
	public List<QuestViewController> displayQuestBar = new List<QuestViewController>();
		
	/// <summary>
	/// Indexed by QuestSystem.GetQuestGroupOrder. A slot stays null when no active quest maps to
	/// that group.
	/// </summary>
	private Quest[] currentQuest;
	
	private static QuestDialogViewController _Instance;

	private int refreshPrice = 1000;
	
	/// <summary>
	/// Keeps one instance. A later copy finds more than one object and destroys its own GameObject
	/// before it can overwrite _Instance.
	/// </summary>
	void Awake()
	{
		if(FindObjectsOfType(typeof(QuestDialogViewController)).Length > 1)
		{
			Debug.LogWarning("More than 1 QuestDialogViewController");
			DestroyImmediate(this.gameObject);
			return;
		}
		
		_Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		addListnerer();
		getCurrentQuest();
	}
	
	void OnDestroy()
	{
		removeListener();
	}
	
	private void addListnerer()
	{
		QuestSystem.OnActiveQuestsUpdated += onActiveQuestsUpdated;
		QuestSystem.OnQuestCompleted += onQuestCompleted;
		QuestSystem.OnQuestProgressAdvanced += onQuestPorgressAdvanced;
	}
	
	private void removeListener()
	{
		QuestSystem.OnActiveQuestsUpdated -= onActiveQuestsUpdated;
		QuestSystem.OnQuestCompleted -= onQuestCompleted;
		QuestSystem.OnQuestProgressAdvanced -= onQuestPorgressAdvanced;
	}
	
	private void onActiveQuestsUpdated(SerializableDictionary<string, Quest> q)
	{
		getCurrentQuest();
	}
	
	private void onQuestCompleted(Quest q)
	{
		openQuestCompleteDialog(q);
	}
	
	private void onQuestPorgressAdvanced(Quest q)
	{
		getCurrentQuest();
	}
	
	private void getCurrentQuest()
	{
		SerializableDictionary<string, Quest> activeQuests = QuestSystem.GetActiveQuests();
		if(activeQuests != null)
		{
			// A fresh array on every call, so quests that are no longer active drop out. If two
			// active quests share a group, the one enumerated last takes the slot.
			currentQuest = new Quest[3];
			foreach(KeyValuePair<string, Quest> q in activeQuests)
			{
				// Types outside every configured group get -1 and are not shown.
				int order = QuestSystem.GetQuestGroupOrder(q.Value.type);
				if(order >= 0)
				{
					currentQuest[order] = q.Value;	
				}
			}			
		}			
	}
	
	public void clickedBtn(QuestBtnType qbt)
	{
		switch(qbt)
		{
		case QuestBtnType.OpenQuestDialog:
			openQuestDialog();
			break;
		
		case QuestBtnType.CloseQuestDialog:
			closeQuestDialog();
			break;
		
		case QuestBtnType.CloseQuestCompleteDialog:
			closeQuestCompleteDialog();
			break;
		
		case QuestBtnType.RefreshQuest:
			refreshQuest();
			break;
		}
	}
	
	public static void OpenQuest()
	{
		_Instance.openQuestDialog();
	}
	
	
	public void openQuestDialog()
	{
		GameController.ShowManagePanel(GameDialogPanelType.QuestDialog);
		getCurrentQuest();
		updateQuestInfo();
		
		refreshPriceText.text = refreshPrice.ToString();
	}
	
	private void closeQuestDialog()
	{
		GameController.CloseManagePanel(GameDialogPanelType.QuestDialog);
	}
	
	private void updateQuestInfo()
	{
		// Bar i shows currentQuest[i]. A null slot makes updateQuestInfo return early, so that bar
		// is left unchanged.
		for(int i = 0; i < displayQuestBar.Count; i++)
		{
			displayQuestBar[i].updateQuestInfo(currentQuest[i]);
		}
	}
	
	private void openQuestCompleteDialog(Quest q)
	{
		GameController.ShowManagePanel(GameDialogPanelType.QuestCompleteDialog);
		// Passing true makes the bar show totalSteps/totalSteps. A repeatable quest has already
		// been reset to 0 steps when the completed event fires.
		displayCompleteQuest.updateQuestInfo(q, true);
	}
	
	private void closeQuestCompleteDialog()
	{
		GameController.CloseManagePanel(GameDialogPanelType.QuestCompleteDialog);
	}

	private void refreshQuest()
	{
		if(GameController.CanSpendCoins(CurrencyType.BasicCoin, refreshPrice))
			GameController.ShowManagePanel(GameDialogPanelType.YesNoPanel, "Confirm to refresh current quest list?", string.Empty, new DialogInfo.EmptyDelegate(confirmRefreshQuest), null);
		else
		{
			// Shortfall shown to the player. Example: price 1000 with 350 coins gives 650.
			int needed = refreshPrice - GameData.CurrentPlayerData.basicCoins; 
			GameController.ShowManagePanel(GameDialogPanelType.NotEnoughCoinsDialog, needed);
		}
	}	

	/// <summary>
	/// Static so it can serve as the dialog's EmptyDelegate. It spends the coins, replaces every
	/// active quest through RefleshActiveQuests, then reloads the slots and redraws the bars.
	/// </summary>
	public static void confirmRefreshQuest()
	{
		Debug.Log("confirm refresh");
		GameController.SpendCoins(CurrencyType.BasicCoin, _Instance.refreshPrice);

		QuestSystem.RefleshActiveQuests();
		_Instance.getCurrentQuest();
		_Instance.updateQuestInfo();
	}
}
