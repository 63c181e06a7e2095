using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The reception desk (a category "0" item): customers queue at its entrance points to be hosted
/// by staff.
/// </summary>
public class HostTable : MonoBehaviour, Enterable {
	
	private List<EntrancePoint> _entrancePoints;
	private List<EntrancePoint> _availableEntrancePoints;
	
	public List<EntrancePoint> entrancePoints{
		get{
			if(_entrancePoints == null){
				_entrancePoints = new List<EntrancePoint>(GetComponentsInChildren<EntrancePoint>());
			}
			return _entrancePoints;
		}
	}
	
	/// <summary>
	/// Called after the door's path check: entrance points found blocked are no longer available.
	/// </summary>
	public void init(){
		_availableEntrancePoints = entrancePoints.FindAll(ep => !(ep.checkedBlocking && ep.isBlocked));
	}
	
	#region Enterable
	public List<EntrancePoint> getEntrancePoints(){
		return entrancePoints;
	}
	
	public List<EntrancePoint> getAvailableEntrancePoints(){
		if(_availableEntrancePoints == null){
			init();
		}
		return _availableEntrancePoints;
	}
	#endregion
}
