/*
 * Named set of quest types, used to slot and replace quests by group.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class QuestGroup
{
	public string ID;
	public List<string> questTypes;
	
	public bool isQuestTypeInGroup(string questType)
	{
		return questTypes.Contains(questType);
	}
}
