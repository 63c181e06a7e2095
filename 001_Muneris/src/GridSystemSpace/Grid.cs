using UnityEngine;

namespace GridSystemSpace
{
	[System.Serializable]
	public class Grid // a grid represent the little cell that contain GridObject and it's underlying terrain
	{
		/// <summary>
		/// A grid cell at (row, col) holding at most one GridObject.
		/// </summary>
		public int row;
		public int col;
		/// <summary>
		/// Null when the cell is empty.
		/// </summary>
		public GridObject ownedGridObject;

		public Grid(int row, int col, GridObject ownedGridObject)
		{
			this.row = row;
			this.col = col;
			this.ownedGridObject = ownedGridObject;
		}
	}
}
