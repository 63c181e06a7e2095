using UnityEngine;

/// <summary>
/// One placed item: catalogue ids, grid cell and rotation.
/// </summary>
public class ParkingItemData {
	public string categoryIndex;
	public string itemIndex;
	public int col;
	public int row;
	public Vector3 angle;
}
