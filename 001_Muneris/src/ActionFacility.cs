using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the facilities that staff work at (product creators and counters): the tap-again
/// selection, the item's data, and the entrance points a staff member stands at.
/// </summary>
public class ActionFacility : MonoBehaviour, Enterable {
	
	public ActionSelectableItem actionSelectableItem;
	[HideInInspector]
	public ItemData facilityData;
	
	private List<EntrancePoint> _entrancePoints;
	
	public List<EntrancePoint> entrancePoints{
		get{
			if(_entrancePoints == null){
				_entrancePoints = new List<EntrancePoint>(GetComponentsInChildren<EntrancePoint>());
			}
			return _entrancePoints;
		}
	}
	
	/// <summary>
	/// ItemData is added after instantiation, so it is read here rather than in Awake.
	/// </summary>
	protected void Start(){
		if(!actionSelectableItem){
			actionSelectableItem = GetComponentInChildren<ActionSelectableItem>();
		}
		facilityData = GetComponent<ItemData>();
	}
	
	#region Enterable
	public List<EntrancePoint> getEntrancePoints(){
		return entrancePoints;
	}
	
	public List<EntrancePoint> getAvailableEntrancePoints(){
		return entrancePoints.FindAll(ep => !ep.isBlocked);
	}
	#endregion
}
