using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reminder icons beside the HUD. A completed quest raises the Quests reminder; tapping it
/// (RemindBtn) clears it and opens the quest dialog. The icons are hidden in photo mode.
/// </summary>
public class RemindSystem : MonoBehaviour
{
	public RemindIconInfo[] remindIcons;

	private static RemindSystem _Instance;
	private static bool _IsIconShown = true;
	private static HashSet<RemindIconType> _Reminding = new HashSet<RemindIconType>();

	void Awake()
	{
		_Instance = this;
		QuestSystem.OnQuestCompleted += onQuestCompleted;
		refresh();
	}

	void OnDestroy()
	{
		QuestSystem.OnQuestCompleted -= onQuestCompleted;
		if (_Instance == this)
			_Instance = null;
	}

	/// <summary>
	/// Called before the scene is left: the next store (or a neighbour's) starts with no reminder.
	/// </summary>
	public static void restoreScene()
	{
		_IsIconShown = true;
		_Reminding.Clear();
	}

	public static void ShowRemindIcon(bool b)
	{
		_IsIconShown = b;
		refresh();
	}

	public static void ClickedBtn(RemindIconType rit)
	{
		_Reminding.Remove(rit);
		refresh();
		switch (rit)
		{
		case RemindIconType.Quests:
			QuestDialogViewController.OpenQuest();
			break;
		}
	}

	private void onQuestCompleted(Quest quest)
	{
		_Reminding.Add(RemindIconType.Quests);
		refresh();
	}

	private static void refresh()
	{
		if (_Instance == null)
			return;
		foreach (RemindIconInfo rii in _Instance.remindIcons)
			rii.gameObject.SetActiveRecursively(_IsIconShown && _Reminding.Contains(rii.remindIconType));
	}
}
