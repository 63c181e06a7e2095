/*
 * Seats a customer at the table in front of it, found by grid cell. The chair's position is
 * rounded to a grid (row from z, column from x) and its forward axis to a one-cell step.
 * Store.CurrentStore.tables is then searched for a table covering the cell that results. init
 * keeps the entrance points the door's path check did not block and orders them by distance to the
 * door. getAvailableEntrancePoints runs init from the chair's own position if it has not been
 * called yet.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A chair (category "1"). It belongs to the table in front of it; customers sit on it facing that
/// table.
/// </summary>
public class Chair : MonoBehaviour, Enterable {
	
	[HideInInspector]
	public Table belongTo;
	[HideInInspector]
	public bool isOccupied;
	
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
	
	public void checkAndSetBelongTo(){
		belongTo = getTableInFront();
	}
	
	/// <summary>
	/// Called after the door's path check: keeps the reachable entrance points, nearest to the door
	/// first.
	/// </summary>
	public void init(Transform door){
		// A point whose path was never checked is kept; only one both checked and found blocked is
		// dropped.
		_availableEntrancePoints = entrancePoints.FindAll(ep => !(ep.checkedBlocking && ep.isBlocked));
		// Ascending squared distance, so index 0 is the point nearest the door, which is the one
		// Customer walks to.
		_availableEntrancePoints.Sort((a, b) => Vector3.SqrMagnitude(a.transform.position - door.position).CompareTo(Vector3.SqrMagnitude(b.transform.position - door.position)));
	}
	
	#region Enterable
	public List<EntrancePoint> getEntrancePoints(){
		return entrancePoints;
	}
	
	public List<EntrancePoint> getAvailableEntrancePoints(){
		if(_availableEntrancePoints == null){
			// Without a door, the chair's own position is the reference, so the points are ordered
			// by nearness to the chair.
			init(transform);
		}
		return _availableEntrancePoints;
	}
	#endregion
	
	#region Neighbour tables
	public Table getTableInFront(){
		int row, col, dRow, dCol;
		getCell(out row, out col);
		getForwardStep(out dRow, out dCol);
		return getTableAt(row + dRow, col + dCol);
	}
	
	/// <summary>
	/// The first table on the left, right or back neighbouring grid.
	/// </summary>
	public Table getNonInFrontNeighbourTable(){
		int row, col, dRow, dCol;
		getCell(out row, out col);
		getForwardStep(out dRow, out dCol);
		// Each step is the forward step turned. With forward (1, 0) the steps are (0, -1) and (0,
		// 1), one for each side, then (-1, 0) for the back, and they are tried in that order.
		int[,] steps = { {dCol, -dRow}, {-dCol, dRow}, {-dRow, -dCol} };
		for(int i = 0; i < 3; i++){
			Table t = getTableAt(row + steps[i, 0], col + steps[i, 1]);
			if(t){
				return t;
			}
		}
		return null;
	}
	
	private void getCell(out int row, out int col){
		row = (int)Mathf.Round(transform.position.z / Store.GridSize);
		col = (int)Mathf.Round(transform.position.x / Store.GridSize);
	}
	
	private void getForwardStep(out int dRow, out int dCol){
		Vector3 f = transform.forward;
		// For a chair turned by a right angle, rounding leaves one of dRow and dCol at ±1 and the
		// other at 0.
		dRow = (int)Mathf.Round(f.z);
		dCol = (int)Mathf.Round(f.x);
	}
	
	private static Table getTableAt(int row, int col){
		foreach(Table t in Store.CurrentStore.tables){
			if(!t){
				continue;
			}
			GridObject go = t.GetComponent<GridObject>();
			// A table with occupied grids matches on any of its cells; otherwise only its rounded
			// position is compared.
			if(go && go.occupyingGrids.Length > 0){
				foreach(GridSystemSpace.Grid g in go.occupyingGrids){
					if(g.row == row && g.col == col){
						return t;
					}
				}
			}
			else if((int)Mathf.Round(t.transform.position.z / Store.GridSize) == row && (int)Mathf.Round(t.transform.position.x / Store.GridSize) == col){
				return t;
			}
		}
		return null;
	}
	#endregion
}
