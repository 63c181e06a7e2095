/*
 * Central static quest store. On Awake it loads default quest definitions from Resources, merges
 * them into the versioned save when one exists, derives the uncompleted and active sets, and
 * writes the result back. Game code reports events through the Advance methods, which match active
 * quests by type plus subType or targetID, add steps, handle completion and save. A finished
 * active quest is retired and replaced by a random eligible uncompleted quest from the same group,
 * and events notify listeners. All state is static, while file paths and groups come from the
 * single _Instance.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class QuestSystem : MonoBehaviour
{
	public QuestGroup[] activeQuestGroups;
	public string defaultResDataPath = "XML/DefaultQuestsData";
	public string saveFileName = "QuestSaveData_versioned.xml";
	
	public delegate bool boolDelegeate();
	/// <summary>
	/// Optional global gate. When it is set and returns false, IsQuestCompleted reports false for
	/// every quest.
	/// </summary>
	private boolDelegeate _additionalQuestCompleteCheck;
	
	private static QuestSystem _Instance;
	
	/// <summary>
	/// _AllQuests is the master store, looked up by quest ID. _ActiveQuests and _UncompletedQuests
	/// hold the same Quest objects, so changes to a quest through one collection show in all of
	/// them.
	/// </summary>
	static SerializableDictionary<string, Quest> _AllQuests = new SerializableDictionary<string, Quest>();
	static SerializableDictionary<string, Quest> _ActiveQuests = new SerializableDictionary<string, Quest>();
	static List<Quest> _UncompletedQuests = new List<Quest>();
	
	//key: questType, value: list of targetID
	static Dictionary<string, List<string>> _FilteredQuestID = new Dictionary<string, List<string>>();
	//filter: targetID 
	
	public static event Action<Quest> OnQuestCompleted;
	public static event Action<Quest> OnQuestProgressAdvanced;
	public static event System.Action<SerializableDictionary<string, Quest>> OnActiveQuestsUpdated;
	
	/// <summary>
	/// Replaces the three collections with empty ones. _FilteredQuestID and event subscribers are
	/// kept.
	/// </summary>
	public static void Reset()
	{
		_AllQuests = new SerializableDictionary<string, Quest>();
		_ActiveQuests = new SerializableDictionary<string, Quest>();
		_UncompletedQuests = new List<Quest>();
	}
	
	void Awake()
    {
         if(FindObjectsOfType(typeof(QuestSystem)).Length > 1)
        {
            Debug.LogWarning("More than one Quest System is not allowed, destroy.");
            DestroyImmediate(this.gameObject);
            return;
        }
		
		_Instance = this;
		
		Load();
		
		// Saving right after Load writes the merged set, so default quests missing from the old
		// save are stored at once.
		Save();
    }
	
	public static void Save()
	{
		GameSerializer.SerializeObject(_AllQuests, (CrossPlatformManager.DocumentRoot() + _Instance.saveFileName), true);
	}
	
	public static void Load()
	{
		// Defaults are always read first. They are the fallback when the save cannot be read and
		// the source of quests the save lacks.
		SerializableDictionary<string, Quest> rQuests = GameSerializer.DeserializeObject2<SerializableDictionary<string, Quest>>( ((TextAsset)Resources.Load(_Instance.defaultResDataPath)).text );
		if(File.Exists(CrossPlatformManager.DocumentRoot() + _Instance.saveFileName))
		{
			_AllQuests = ServerSyncController.GetInstanceFromVersionedSave<SerializableDictionary<string,Quest>>(_Instance.saveFileName);			
			if(_AllQuests != null)
			{
				// Adds default quests whose ID is absent from the save. Quests already saved keep
				// their saved progress and isActive flag.
				foreach(KeyValuePair<string, Quest> pair in rQuests)
				{
					if(!_AllQuests.ContainsKey(pair.Value.ID))
					{					
						_AllQuests.Add(pair.Value.ID, pair.Value);
					}
				}
			}
			
			// A null result from the versioned save marks it dirty, flags critical data as
			// corrupted and falls back to the defaults.
			if(_AllQuests == null)
			{
				ServerSyncController.MarkVersionedSaveAsDirty(_Instance.saveFileName);
				GameData.IsCriticalDataCorrupted = true;
				_AllQuests = rQuests;
			}
			
			SetAllQuests(_AllQuests);
		}
		else
		{
			SetAllQuests(rQuests);
		}		
	}
	
	/// <summary>
	/// PopulateUncompletedQuestsFromAllQuests appends to its list without clearing it.
	/// PopulateActiveQuestsFromAllQuests writes by ID through the indexer.
	/// </summary>
	static void SetAllQuests(SerializableDictionary<string, Quest> quests)
	{
		_AllQuests = quests;
		PopulateUncompletedQuestsFromAllQuests();
		PopulateActiveQuestsFromAllQuests();
	}
	
	
	/// <summary>
	/// Active membership comes only from each quest's stored isActive flag, not from any group
	/// rule.
	/// </summary>
	static void PopulateActiveQuestsFromAllQuests()
	{
		foreach(KeyValuePair<string, Quest> pair in _AllQuests)
		{
			if(IsQuestActive(pair.Value.ID))
			{
				_ActiveQuests[pair.Value.ID] = pair.Value;
			}
		}
	}
	
	/// <summary>
	/// Completion here also passes through the optional gate, so a gate returning false puts every
	/// quest in this list.
	/// </summary>
	static void PopulateUncompletedQuestsFromAllQuests()
	{
		foreach(KeyValuePair<string, Quest> pair in _AllQuests)
		{
			if(!IsQuestCompleted(pair.Value.ID))
			{
				_UncompletedQuests.Add(pair.Value);
			}
		}
	}
	
	
	public static void SetAdditionalQuestCompleteCheck(boolDelegeate dele)
	{
		_Instance._additionalQuestCompleteCheck = dele;	
	}
	
	public static bool IsQuestActive(string questID)
	{
		if(!_AllQuests.ContainsKey(questID))
		{
			Debug.LogWarning("No quest: " + questID + " is registered");
			return false;
		}

		return _AllQuests[questID].isActive;
	}
	
	public static bool IsQuestCompleted(string questID)
	{
		if(_Instance._additionalQuestCompleteCheck != null)
		{
			if(_Instance._additionalQuestCompleteCheck() == false)
				return false;
		}
		
		// Exact comparison with 1. getProgress yields exactly 1.0 when steps equal totalSteps,
		// e.g. 5/5. An unknown ID yields -1, so it is not completed.
		return GetQuestProgress(questID) == 1;
	}
	
	public static float GetQuestProgress(string questID)
	{
		// Unknown IDs log a warning and return -1.
		if(!_AllQuests.ContainsKey(questID))
		{
			Debug.LogWarning("No quest: " + questID + " is registered");
			return -1;
		}
		
		return (_AllQuests[questID].getProgress());
	}
	
	
	public static void AdvanceActiveQuestsProgress(string questType, string subType, int byAmount)
	{
		bool needToSave = false;
		
		// Snapshot the values first. Completing a quest removes it from _ActiveQuests and may add
		// a replacement, which would otherwise change the dictionary during enumeration.
		List<Quest> activeQuestList = new List<Quest>();
		foreach(KeyValuePair<string, Quest> pair in _ActiveQuests)
		{
			activeQuestList.Add(pair.Value);
		}
		
		foreach(Quest q in activeQuestList)
		{
			if(q.type == questType && q.subType == subType)
			{
				AdvanceActiveQuestProgress(q.ID, byAmount);
				// Saves once if any quest matched, even when that quest was already full.
				needToSave = true;
			}
		}
		
		if(needToSave)
			Save();
	}
	
	
	/// <summary>
	/// Same flow as above, but matches the specific targetID instead of subType.
	/// </summary>
	public static void AdvanceActiveQuestsProgressWithTargetID(string questType, string targetID, int byAmount)
	{		
		bool needToSave = false;
		
		List<Quest> activeQuestList = new List<Quest>();
		foreach(KeyValuePair<string, Quest> pair in _ActiveQuests)
		{
			activeQuestList.Add(pair.Value);
		}
		
		foreach(Quest q in activeQuestList)
		{
			if(q.type == questType && q.targetID == targetID)
			{
				AdvanceActiveQuestProgress(q.ID, byAmount);
				needToSave = true;
			}
		}
		
		if(needToSave)
			Save();
	}
	
	private static void AdvanceActiveQuestProgress(string questID, int byAmount)
	{
		// Quests not in the active set are ignored, even if they match.
		if(!_ActiveQuests.ContainsKey(questID))
		{
			return;
		}
		
		float progress = AdvanceQuestProgress(questID, byAmount);
		// Compared with a tolerance. A repeatable quest is reset inside AdvanceQuestProgress but
		// still returns the pre-reset progress of 1, so it is retired here too.
		if(MathUtils.Equals(progress, 1, 0.0001f))
		{
			FlurryController.LogEvent("Quest System - Complete Quest", "Quest ID", questID);
			UpdateActiveQuestList(questID);
		}
	}
	
	
	static float AdvanceQuestProgress(string questID, int byAmount)
	{
		if(!_AllQuests.ContainsKey(questID))
		{
			Debug.LogWarning("No quest: " + questID + " is registered");
			return -1;
		}
		
		// A quest already at totalSteps is left untouched and reported as 1, with no events.
		if(_AllQuests[questID].numCompletedSteps < _AllQuests[questID].totalSteps)
		{
			_AllQuests[questID].numCompletedSteps += byAmount;
			// Clamped. Example: 4 of 5 steps advanced by 3 becomes 5, not 7.
			if(_AllQuests[questID].numCompletedSteps > _AllQuests[questID].totalSteps)
				_AllQuests[questID].numCompletedSteps = _AllQuests[questID].totalSteps;
			float progress = _AllQuests[questID].getProgress();
			if(MathUtils.Equals(progress, 1, 0.0001f))
			{				
				// Once-only quests leave the uncompleted pool for good. Repeatable ones reset to 0
				// steps so they can be drawn again.
				_AllQuests[questID].numCompletedTimes++;
				
				if(_AllQuests[questID].canBeCompletedOnceOnly)
				{
					if(_UncompletedQuests.Contains(_AllQuests[questID]))
					{
						_UncompletedQuests.Remove(_AllQuests[questID]);
					}
					else
					{
						Debug.LogWarning("To be completed quest not registered");
					}
				}
				else
				{
					_AllQuests[questID].reset();
				}
				
				Debug.Log(_AllQuests[questID]);
				
				// Listeners receive the quest after the reset, so a repeatable quest shows 0 steps
				// here.
				if(OnQuestCompleted != null)
				{
					OnQuestCompleted(_AllQuests[questID]);
				}
				
				AudioController.PlayOneShot(AudioController.FAIL_01);
			}
			
			// Fires on every accepted advance, including the one that completes the quest.
			if(OnQuestProgressAdvanced != null)
			{
				OnQuestProgressAdvanced(_AllQuests[questID]);
			}
			
			return progress;
		}
		return 1;
	}
	
	/// <summary>
	/// Retires the quest by clearing isActive and removing it from the active set. The candidate
	/// pool is uncompleted quests that are not active, are within the player's level range and are
	/// not filtered by type and targetID, grouped by group ID. A replacement is drawn at random
	/// only from the retired quest's group.
	/// </summary>
	private static void UpdateActiveQuestList(string toBeRemovedQuestID)
	{
		Quest tempQuest = _ActiveQuests[toBeRemovedQuestID];//use to store quest type
		
		tempQuest.isActive = false;
		
		_ActiveQuests.Remove(toBeRemovedQuestID);
		

		// Counts are compared after the removal. Equal counts mean every uncompleted quest is
		// already active, so no replacement can be drawn.
		if(_UncompletedQuests.Count < (_ActiveQuests.Count ))
		{
			Debug.LogWarning("Error: no. of uncompleted quests < no. of active quests");
			return;
		}
		else if(_UncompletedQuests.Count == (_ActiveQuests.Count ))
		{
			Debug.Log("All uncompleted quests are in active, no new entry is updated to active list");
			if(OnActiveQuestsUpdated != null)
			{
				OnActiveQuestsUpdated(_ActiveQuests);
			}
			return;
		}
		
		
		Dictionary<string, List<Quest>> availableQuestForTypes = new Dictionary<string, List<Quest>>();//questType, list of available quests
		
		foreach(Quest q in _UncompletedQuests)
		{
			if(!_ActiveQuests.ContainsKey(q.ID))
			{
				if(!q.isLvInRange(GameData.CurrentPlayerData.playerLevel))
				{
					continue;	
				}
				else if(_FilteredQuestID.ContainsKey(q.type) && _FilteredQuestID[q.type].Contains(q.targetID))
				{
					continue;
				}				
				
				// Types in no group fall under the empty-string key together.
				string belongingGroup = GetBelongingQuestGroup(q.type);
				
				if(!availableQuestForTypes.ContainsKey(belongingGroup))
				{
					availableQuestForTypes.Add(belongingGroup, new List<Quest>());				
				}
					
				availableQuestForTypes[belongingGroup].Add(q);
			}
		}
			
		string currentTypeGroup = GetBelongingQuestGroup(tempQuest.type);
		if(availableQuestForTypes.ContainsKey(currentTypeGroup) && availableQuestForTypes[currentTypeGroup].Count > 0)
		{
			// A retired repeatable quest is still uncompleted and can be drawn again; it is
			// excluded only when another candidate exists. Example: pool {A, retired B} yields A,
			// while pool {B} yields B again.
			if(availableQuestForTypes[currentTypeGroup].Count > 1)
				availableQuestForTypes[currentTypeGroup].Remove(tempQuest);
				
			// The int overload of Random.Range excludes the upper bound, so the index runs from 0
			// to Count-1.
			Quest selectedQuest = availableQuestForTypes[currentTypeGroup][UnityEngine.Random.Range(0, availableQuestForTypes[currentTypeGroup].Count)];
				selectedQuest.isActive = true;//remark for testing special quest
			_ActiveQuests.Add(selectedQuest.ID, selectedQuest);
		}			
		
		if(OnActiveQuestsUpdated != null)
		{
			OnActiveQuestsUpdated(_ActiveQuests);
		}
	}
	
	/// <summary>
	/// Registered type/targetID pairs are skipped when drawing replacements; duplicate
	/// registrations are ignored. Quests that are already active are not affected.
	/// </summary>
	public static void RegisterFilteredQuestTargetID(string questType, string targetID)
	{
		if(!_FilteredQuestID.ContainsKey(questType))
		{
			_FilteredQuestID.Add(questType, new List<string>());			
		}
		
		if(!_FilteredQuestID[questType].Contains(targetID))
		{
			_FilteredQuestID[questType].Add(targetID);
		}
	}
	
	/// <summary>
	/// Each active quest is reset to 0 steps and retired in turn, and each retirement draws a
	/// replacement from its group. The snapshot keeps replacements added during the loop from being
	/// retired as well.
	/// </summary>
	public static void RefleshActiveQuests()
	{
		FlurryController.LogEvent("Quest System - Refresh Quests");
		List<Quest> activeQuestList = new List<Quest>();
		foreach(KeyValuePair<string,Quest> pair in _ActiveQuests)
		{
			activeQuestList.Add(pair.Value);
		}
		
		foreach(Quest q in activeQuestList)
		{
			q.reset();
			UpdateActiveQuestList(q.ID);
		}

		Save();
	}
	
	/// <summary>
	/// Index of the first group containing the type, or -1 if none. The dialog uses this index as
	/// the slot number.
	/// </summary>
	public static int GetQuestGroupOrder(string questType)
	{
		for(int i = 0; i < _Instance.activeQuestGroups.Length; i++)
		{
			if(_Instance.activeQuestGroups[i].isQuestTypeInGroup(questType))
				return i;
		}
		
		return -1;
	}
	
	public static SerializableDictionary<string, Quest> GetActiveQuests()
	{
		// Returns the live dictionary, not a copy.
		return _ActiveQuests;
	}
	
	static string GetBelongingQuestGroup(string questType)
	{
		foreach(QuestGroup g in _Instance.activeQuestGroups)
		{
			if(g.isQuestTypeInGroup(questType))
			{
				return g.ID;
			}
		}
		
		Debug.LogWarning("QuestType: " + questType + " doesn't exist in active quest list");
		return string.Empty;
	}
	
	/// <summary>
	/// Logs active quests, then every quest with its targetID and progress fraction.
	/// </summary>
	static void ListQuests()
	{
		Debug.Log("*** Active Quests ***");
		foreach(KeyValuePair<string, Quest> pair in _ActiveQuests)
		{
			Debug.Log("- " + pair.Value.ID + "(" + pair.Value.getProgress() + ")");
		}
		
		Debug.Log("*** All Quests ***");
		foreach(KeyValuePair<string, Quest> pair in _AllQuests)
		{
			Debug.Log("~ " + pair.Value.ID + " : " + pair.Value.targetID + "(" + (float)pair.Value.numCompletedSteps / (float)pair.Value.totalSteps + ")");
		}
	}
}
