/// <summary>
/// Quest dialog button actions: open, close, refresh, close completion dialog.
/// </summary>
public enum QuestBtnType{
	OpenQuestDialog,
	CloseQuestDialog,
	RefreshQuest,
	CloseQuestCompleteDialog,
}
