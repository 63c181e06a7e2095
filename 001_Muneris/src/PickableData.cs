using UnityEngine;
using System;

/// <summary>
/// Saved timestamps that the offline reward timer counts from.
/// </summary>
public class PickableData {

	public System.DateTime lastTimeGenPickableItem;//for host
	
	
	public System.DateTime lastTimeVisitNeighbour;//which time did this player visit the neighbour and check the gened coins in this device (neighbour only).
	
}
