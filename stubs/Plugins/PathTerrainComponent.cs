// Stands in for SimplePath's PathTerrainComponent: plans paths over a PathGridComponent (breadth-first search).
using UnityEngine;
using System.Collections.Generic;

public class PathTerrainComponent : MonoBehaviour
{
	public PathGridComponent m_pathGrid;

	private static readonly int[] _dr = { 1, -1, 0, 0, 1, 1, -1, -1 };
	private static readonly int[] _dc = { 0, 0, 1, -1, 1, -1, 1, -1 };

	/// <summary>
	/// Waypoints from the cell after start's to goal (the last one is goal itself), or null when goal's cell is
	/// blocked or cut off. The start cell may be blocked (an agent standing at an obstacle can walk out of it).
	/// Diagonal steps never cut an obstacle's corner.
	/// </summary>
	public List<Vector3> findPath(Vector3 start, Vector3 goal)
	{
		PathGridComponent g = m_pathGrid ? m_pathGrid : (m_pathGrid = GetComponent<PathGridComponent>());
		int sr, sc, gr, gc;
		g.getCell(start, out sr, out sc);
		g.getCell(goal, out gr, out gc);
		if(g.isBlocked(gr, gc))
		{
			return null;
		}
		int cols = g.m_numberOfColumns;
		Dictionary<int, int> from = new Dictionary<int, int>();
		Queue<int> open = new Queue<int>();
		from[sr * cols + sc] = -1;
		open.Enqueue(sr * cols + sc);
		while(open.Count > 0)
		{
			int cur = open.Dequeue();
			int r = cur / cols, c = cur % cols;
			if(r == gr && c == gc)
			{
				List<Vector3> path = new List<Vector3>();
				path.Add(goal);
				for(int n = from[cur]; n >= 0 && from[n] >= 0; n = from[n])
				{
					path.Insert(0, g.getCellCenter(n / cols, n % cols));
				}
				return path;
			}
			for(int i = 0; i < 8; i++)
			{
				int nr = r + _dr[i], nc = c + _dc[i];
				if(g.isBlocked(nr, nc) || from.ContainsKey(nr * cols + nc))
				{
					continue;
				}
				if(i >= 4 && (g.isBlocked(r, nc) || g.isBlocked(nr, c)))
				{
					continue;
				}
				from[nr * cols + nc] = cur;
				open.Enqueue(nr * cols + nc);
			}
		}
		return null;
	}
}
