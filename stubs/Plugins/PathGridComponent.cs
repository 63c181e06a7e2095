// Stands in for SimplePath's PathGridComponent: the walkable grid on the XZ plane.
using UnityEngine;

/// <summary>
/// Rows run along z and columns along x; transform.position is the centre of cell (row 0, col 0).
/// </summary>
public class PathGridComponent : MonoBehaviour
{
	public int m_numberOfRows = 10;
	public int m_numberOfColumns = 10;
	public float m_cellSize = 1f;

	private bool[,] _blocked = new bool[0, 0];

	public void initPathGrid()
	{
		_blocked = new bool[m_numberOfRows, m_numberOfColumns];
	}

	public void clearBlocked()
	{
		System.Array.Clear(_blocked, 0, _blocked.Length);
	}

	public bool isInGrid(int row, int col)
	{
		return row >= 0 && col >= 0 && row < _blocked.GetLength(0) && col < _blocked.GetLength(1);
	}

	public bool isBlocked(int row, int col)
	{
		return !isInGrid(row, col) || _blocked[row, col];
	}

	public void setBlocked(int row, int col, bool b)
	{
		if(isInGrid(row, col))
		{
			_blocked[row, col] = b;
		}
	}

	/// <summary>
	/// The cell under pos, clamped into the grid, so a point outside (e.g. in front of the door) maps to the nearest edge cell.
	/// </summary>
	public void getCell(Vector3 pos, out int row, out int col)
	{
		Vector3 p = pos - transform.position;
		row = Mathf.Clamp((int)Mathf.Round(p.z / m_cellSize), 0, _blocked.GetLength(0) - 1);
		col = Mathf.Clamp((int)Mathf.Round(p.x / m_cellSize), 0, _blocked.GetLength(1) - 1);
	}

	public Vector3 getCellCenter(int row, int col)
	{
		return transform.position + new Vector3(col * m_cellSize, 0, row * m_cellSize);
	}
}
