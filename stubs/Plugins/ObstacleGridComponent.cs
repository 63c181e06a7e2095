// Stands in for SimplePath's ObstacleGridComponent: marks the path grid cells covered by obstacle footprints.
using UnityEngine;

/// <summary>
/// The footprints are the colliders of the scene's PathColliderAdapter components.
/// </summary>
public class ObstacleGridComponent : MonoBehaviour
{
	public PathGridComponent m_pathGrid;

	private PathGridComponent grid
	{
		get { return m_pathGrid ? m_pathGrid : (m_pathGrid = GetComponent<PathGridComponent>()); }
	}

	/// <summary>
	/// A cell is blocked when its centre lies inside a footprint's XZ bounds, or when the footprint's centre lies in it
	/// (so a shrunk footprint still blocks its own cell).
	/// </summary>
	public void Rasterize()
	{
		PathGridComponent g = grid;
		g.clearBlocked();
		foreach(PathColliderAdapter pca in FindObjectsOfType(typeof(PathColliderAdapter)))
		{
			if(!pca.gameObject.active || !pca.collider)
			{
				continue;
			}
			Vector3 min, max;
			getFootprint(pca.collider, out min, out max);
			int row, col;
			g.getCell((min + max) * 0.5f, out row, out col);
			g.setBlocked(row, col, true);
			for(int r = 0; r < g.m_numberOfRows; r++)
			{
				for(int c = 0; c < g.m_numberOfColumns; c++)
				{
					Vector3 p = g.getCellCenter(r, c);
					if(p.x > min.x && p.x < max.x && p.z > min.z && p.z < max.z)
					{
						g.setBlocked(r, c, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// The XZ box around a box collider's corners (centre, size, the transform's rotation and scale); other colliders give their bounds.
	/// </summary>
	private static void getFootprint(Collider col, out Vector3 min, out Vector3 max)
	{
		BoxCollider box = col as BoxCollider;
		if(!box)
		{
			Bounds b = col.bounds;
			min = b.center - b.size * 0.5f;
			max = b.center + b.size * 0.5f;
			return;
		}
		min = new Vector3(float.MaxValue, 0, float.MaxValue);
		max = new Vector3(float.MinValue, 0, float.MinValue);
		for(int i = 0; i < 4; i++)
		{
			Vector3 p = box.transform.TransformPoint(box.center + new Vector3(box.size.x * ((i & 1) - 0.5f), 0, box.size.z * ((i >> 1) - 0.5f)));
			min = new Vector3(Mathf.Min(min.x, p.x), 0, Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x), 0, Mathf.Max(max.z, p.z));
		}
	}

	public void scaleDownFootPrintComponents()
	{
		foreach(PathColliderAdapter pca in FindObjectsOfType(typeof(PathColliderAdapter)))
		{
			pca.scaleDown();
		}
	}
}
