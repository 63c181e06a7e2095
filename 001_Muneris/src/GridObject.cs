/*
 * Works out how many grid cells an object's collider covers, a pivot cell and a top-left cell
 * centre, and turns the object in quarter turns about that pivot when its GridSystem allows. init
 * must run first, because each step feeds the next: it caches the collider and grid system, reads
 * the rotation state, derives cell counts from that state, then derives points from the counts. A
 * turn first asks GridSystem.checkGridObjectRotatable. Only if that allows it does the object
 * rotate, get reassigned to cells via setGridObjectToGrids, and refresh its top-left point. Points
 * are stored in local space so they follow the transform.
 */
using UnityEngine;
using GridSystemSpace;

public class GridObject : MonoBehaviour 
{
	public Grid[] occupyingGrids = new Grid[0];

	/// <summary>
	/// Both counts describe the footprint at rotation state 0. computeRowColNumber swaps the world
	/// bounds axes for states 1 and 3, and getLocalTopLeftGridPoint swaps them back to the current
	/// world x and z.
	/// </summary>
	public int numColOccupied;
	public int numRowOccupied;

	/// <summary>
	/// Local-space point the object turns about: the bounds centre for a square footprint,
	/// otherwise the centre of the -x, +z cell.
	/// </summary>
	public Vector3 localPivotPoint;
	public Vector3 localTopLeftGridPoint;

	public bool isPermeable;

	public int rotationState;
	
	private GridSystem _gridSystem;
	private Collider _collider;
	
	public void init(GridSystem gs)
	{
		_collider = GetComponentInChildren<Collider>();
		_gridSystem = gs;
		computeRotationState();
		computeRowColNumber();
		computeEssentialPoints();
	}

	public void computeRotationState()
	{
		// Yaw is rounded to quarter turns 0 to 3. A yaw near 360 rounds to 4, which wraps to 0.
		rotationState = (int)Mathf.Round(transform.eulerAngles.y / 90) % 4;
	}

	public void computeRowColNumber()
	{
		float colNumf, rowNumf;
		if(rotationState == 0 || rotationState == 2)
		{
			colNumf = _collider.bounds.size.x/_gridSystem.gridWidth;
			rowNumf = _collider.bounds.size.z/_gridSystem.gridHeight;
		}
		else
		{
			colNumf = _collider.bounds.size.z/_gridSystem.gridWidth;
			rowNumf = _collider.bounds.size.x/_gridSystem.gridHeight;
		}
		
		// A size that MathUtils.Equals, with 0.01, treats as whole is truncated; any other size is
		// rounded up. So 2.3 cells becomes 3 and 2.004 becomes 2.
		if(!MathUtils.Equals(colNumf, Mathf.Round(colNumf), 0.01f))
		{
			numColOccupied = (int)Mathf.Ceil(colNumf);
		}
		else
		{
			numColOccupied = (int)colNumf;
		}
		
		if(!MathUtils.Equals(rowNumf, Mathf.Round(rowNumf), 0.01f))
		{
			numRowOccupied = (int)Mathf.Ceil(rowNumf);
		}
		else
		{
			numRowOccupied = (int)rowNumf;
		}



	}

	public void computeEssentialPoints()
	{
		Vector3 originalEuler = transform.eulerAngles;
		// Rotation is zeroed while the pivot is measured and restored afterwards, so the pivot is
		// taken in the unrotated frame.
		transform.eulerAngles = Vector3.zero;
		if(numColOccupied == numRowOccupied)
		{
			localPivotPoint = transform.InverseTransformPoint(_collider.bounds.center);
		}
		else
		{
			// Shifts by half the extra cells. For 3 columns and 1 row with cell width 1, the pivot
			// moves 1 unit in -x and 0 in z.
			localPivotPoint = transform.InverseTransformPoint(_collider.bounds.center.x - _gridSystem.gridWidth*(numColOccupied*0.5f - 0.5f)
			                                                  ,_collider.bounds.center.y
			                                                  ,_collider.bounds.center.z + _gridSystem.gridHeight*(numRowOccupied*0.5f - 0.5f));
		}
		transform.eulerAngles = originalEuler;
		setLocalTopLeftGridPoint();
	}

	public void rotateAroundPivot(bool turnRight)
	{
		rotateToState(getNextRotationState(turnRight));
	}

	/// <summary>
	/// Wraps around: right from 3 gives 0, and left from 0 gives 3.
	/// </summary>
	public int getNextRotationState(bool turnRight)
	{
		if(turnRight)
		{
			if(rotationState == 3)
				return 0;
			else
				return rotationState + 1;
		}
		else
		{
			if(rotationState == 0)
				return 3;
			else
				return rotationState - 1;
		}
	}

	public void rotateToState(int state)
	{

		if(_gridSystem.checkGridObjectRotatable(this, state))
		{
			// The angle is the state difference, so turning right from 3 to 0 rotates -270
			// degrees, which gives the same facing as +90.
			transform.RotateAround(transform.TransformPoint(localPivotPoint), Vector3.up, (state - rotationState)*90);
			// rotationState must change before setLocalTopLeftGridPoint, which passes it as the
			// attempted state.
			rotationState = state;
			_gridSystem.setGridObjectToGrids(this);
			setLocalTopLeftGridPoint();
		}
	}

	public Vector3 getTopLeftGridPoint()
	{
		return transform.TransformPoint(localTopLeftGridPoint);
	}

	public Vector3 getTopLeftGridPoint(int attemptedRotationState)
	{
		return transform.TransformPoint(getLocalTopLeftGridPoint(attemptedRotationState));
	}

	/// <summary>
	/// Starts from the top-left cell of the current bounds. For a non-square footprint it shifts
	/// that cell to where it lands after turning about the pivot. Example: at state 0 with 3
	/// columns and 1 row, trying state 3 swings the two cells beyond the pivot to +z, so topLeftZ
	/// rises by 2 cell heights. A square footprint pivots on its centre and covers the same cells.
	/// </summary>
	public Vector3 getLocalTopLeftGridPoint(int attemptedRotationState)
	{
		int originalRow = 0;
		int originalCol = 0;
		switch(rotationState)
		{
		case 0:
		case 2:
			originalRow = numRowOccupied;
			originalCol = numColOccupied;
			break;
		case 1:
		case 3:
			originalRow = numColOccupied;
			originalCol = numRowOccupied;
			break;
		}

		float topLeftX = _collider.bounds.center.x - _gridSystem.gridWidth*(originalCol*0.5f - 0.5f);
		float topLeftZ = _collider.bounds.center.z + _gridSystem.gridHeight*(originalRow*0.5f - 0.5f);

		if(numColOccupied != numRowOccupied)
		{
			switch(rotationState)
			{
			case 0:
				switch(attemptedRotationState)
				{
				case 0:
					topLeftX = _collider.bounds.center.x - _gridSystem.gridWidth*(originalCol*0.5f - 0.5f);
					topLeftZ = _collider.bounds.center.z + _gridSystem.gridHeight*(originalRow*0.5f - 0.5f);
					break;
					
				case 1:
					topLeftX -= (originalRow - 1)*_gridSystem.gridWidth;
					break;
					
				case 2:
					topLeftZ += (originalRow - 1)*_gridSystem.gridHeight;
					topLeftX -= (originalCol - 1)*_gridSystem.gridWidth;
					break;
					
				case 3:
					topLeftZ += (originalCol - 1)*_gridSystem.gridHeight;
					break;
					
				}

				break;
			case 1:
				switch(attemptedRotationState)
				{
				case 0:
					topLeftX += (originalCol - 1)*_gridSystem.gridWidth;
					break;
					
				case 1:
					topLeftX = _collider.bounds.center.x - _gridSystem.gridWidth*(originalCol*0.5f - 0.5f);
					topLeftZ = _collider.bounds.center.z + _gridSystem.gridHeight*(originalRow*0.5f - 0.5f);
					break;
					
				case 2:
					topLeftZ += (originalCol - 1)*_gridSystem.gridHeight;
					topLeftX += (originalCol - originalRow)*_gridSystem.gridWidth;
					break;

				case 3:
					topLeftX += (originalCol - 1)*_gridSystem.gridWidth;
					topLeftZ += (originalRow - 1)*_gridSystem.gridHeight;
					break;
				}
				break;
			case 2:
				switch(attemptedRotationState)
				{
				case 0:
					topLeftZ -= (originalRow - 1)*_gridSystem.gridHeight;
					topLeftX += (originalCol - 1)*_gridSystem.gridWidth;
					break;
				
				case 1:
					topLeftZ -= (originalRow - 1)*_gridSystem.gridHeight;
					topLeftX -= (originalRow - originalCol)*_gridSystem.gridWidth;
					break;
					
				case 2:
					topLeftX = _collider.bounds.center.x - _gridSystem.gridWidth*(originalCol*0.5f - 0.5f);
					topLeftZ = _collider.bounds.center.z + _gridSystem.gridHeight*(originalRow*0.5f - 0.5f);
					break;
				
				case 3:
					topLeftX += (originalCol - 1)*_gridSystem.gridWidth;
					topLeftZ -= (originalRow - originalCol)*_gridSystem.gridHeight;
					break;
				}
				break;
			case 3:
				switch(attemptedRotationState)
				{
				case 0:
					topLeftZ -= (originalRow - 1)*_gridSystem.gridHeight;
					break;
				case 1:
					topLeftZ -= (originalRow - 1)*_gridSystem.gridHeight;
					topLeftX -= (originalCol - 1)*_gridSystem.gridWidth;
					break;
				case 2:
					topLeftX -= (originalRow - 1)*_gridSystem.gridWidth;
					topLeftZ += (originalCol - originalRow)*_gridSystem.gridHeight;
					break;
				case 3:
					topLeftX = _collider.bounds.center.x - _gridSystem.gridWidth*(originalCol*0.5f - 0.5f);
					topLeftZ = _collider.bounds.center.z + _gridSystem.gridHeight*(originalRow*0.5f - 0.5f);

					break;
				}
				break;
			}
		}
		
		// Returned in local space at the bounds' centre height, so the cached point follows the
		// transform.
		return transform.InverseTransformPoint(topLeftX, _collider.bounds.center.y, topLeftZ);
	}

	private void setLocalTopLeftGridPoint()
	{
		localTopLeftGridPoint = getLocalTopLeftGridPoint(rotationState);
	}

	public GridSystem gridSystem
	{
		get{
			return _gridSystem;
		}
	}

	/// <summary>
	/// Refreshes only the collider; counts and points keep their old values.
	/// </summary>
	public void fetechCollider()
	{
		_collider = GetComponentInChildren<Collider>();
	}

	void OnDrawGizmos() 
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.TransformPoint(localPivotPoint), 0.3f);
	
		Gizmos.color = Color.gray;
		Gizmos.DrawWireSphere(getTopLeftGridPoint(), 0.15f);
	}
	
}
