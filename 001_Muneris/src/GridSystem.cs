/*
 * Divides a rectangular floor area into a numRows by numCols board of cells, spawns a checkerboard
 * of tinted tile objects over it, and tracks which multi-cell objects own which cells. Two marker
 * transforms bound the area on x and two more bound it on z. The init overloads lead to
 * computeAreaDimension and then populateGrids, which must run before any cell query because the
 * queries read the arrays and sizes it builds. To place an object, the code finds the nearest
 * anchor cell and checks the footprint with areGridsAvailable. It then claims the cells and
 * records the anchor so the object can be released later. Tile tints show a valid footprint in
 * green and a blocked one in red.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridSystem : MonoBehaviour
{
	
	public string ID;
	public bool initAtWake;
	public Transform p_gridWall;
	/// <summary>
	/// Tile prefabs alternated in a checkerboard by populateGrids; cells whose row and column have
	/// the same parity get p_grid1.
	/// </summary>
	public Transform p_grid1;
	public Transform p_grid2;
	/// <summary>
	/// Boundary markers: only the x of pt_left and pt_right and the z of pt_up and pt_down are
	/// read, so the area runs left to right on x and down to up on z, with row 0 at the pt_down
	/// edge.
	/// </summary>
	public Transform pt_left;
	public Transform pt_right;
	public Transform pt_up;
	public Transform pt_down;
	
	/// <summary>
	/// Area extent from the markers, cached by computeAreaDimension and used for the cell size and
	/// for the upper z bound in getNearestGridIfValid.
	/// </summary>
	private float _areaWidth;
	private float _areaHeight;
	
	public int numRows = 1;
	public int numCols = 1;
	
	/// <summary>
	/// Cell size derived in populateGrids as area extent over the column or row count; any
	/// inspector value is overwritten there.
	/// </summary>
	[HideInInspector]
	public float gridWidth = 1.0f;
	[HideInInspector]
	public float gridHeight = 1.0f;
	
	public enum AutoGenerateUnavailableGridsMode : int
	{
		None = 0,
		CenterGrids = 1,
	}

	/// <summary>
	/// CenterGrids marks every cell not on the outer ring as unavailable when populateGrids runs;
	/// None adds nothing.
	/// </summary>
	public AutoGenerateUnavailableGridsMode autoGenUnavailableGridsMode;
	
	/// <summary>
	/// _gridHolders holds the spawned tile objects and _grids the cell records, both indexed [row,
	/// col]; populateGrids replaces both each time it runs.
	/// </summary>
	private GameObject[,] _gridHolders;
	private GridSystemSpace.Grid[,] _grids;
	
	public Color defaultGridColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	
	/// <summary>
	/// Cells blocked regardless of ownership; only the row and col of each entry are compared, and
	/// every entry is painted red after population.
	/// </summary>
	public List<GridSystemSpace.Grid> unavailableGrids = new List<GridSystemSpace.Grid>();
	
	/// <summary>
	/// Anchor cell of each non-permeable object that currently owns cells; unregisterGridObject
	/// rebuilds the footprint from this anchor.
	/// </summary>
	private Dictionary<GridObject, GridSystemSpace.Grid> _registeredTopLeftGrids = new Dictionary<GridObject, GridSystemSpace.Grid>(); 
	
	
	
	
	
	// Use this for initialization
	public void Start () 
	{
		// Uses the inspector row and column counts and the current marker positions, with no
		// cloned cells.
		if(initAtWake)
		{
			init(null);
		}
	}

	/// <summary>
	/// Moves the markers onto the x and z axes from the four values before setting the counts, so
	/// each marker's other coordinates become zero.
	/// </summary>
	public void init(int nRows, int nCols, float ptLeft, float ptRight, float ptTop, float ptBottom, GridSystemSpace.Grid[,] clonedGrids)
	{
		pt_left.position = new Vector3(ptLeft,0,0);
		pt_right.position = new Vector3(ptRight,0,0);
		pt_up.position = new Vector3(0,0,ptTop);
		pt_down.position = new Vector3(0,0,ptBottom);
		init(nRows, nCols, clonedGrids); 
	}
	public void init(int nRows, int nCols, GridSystemSpace.Grid[,] clonedGrids)
	{
		numRows = nRows;
		numCols = nCols;
		init( clonedGrids);
	}
	/// <summary>
	/// The area size must be computed before populating, since the cell size is derived from it.
	/// </summary>
	public void init( GridSystemSpace.Grid[,] clonedGrids)
	{
		computeAreaDimension();
		populateGrids(clonedGrids);
	}

	public void computeAreaDimension()
	{
		_areaWidth = pt_right.position.x - pt_left.position.x;
		_areaHeight = pt_up.position.z - pt_down.position.z;
	}

	public void populateGrids(GridSystemSpace.Grid[,] clonedGrids)
	{
		// Example: markers at x 0 and 10 with 5 columns give a width of 2, so column centres sit
		// at 1, 3, 5, 7 and 9.
		gridWidth = _areaWidth / numCols;
		gridHeight = _areaHeight / numRows;
		
		_grids = new GridSystemSpace.Grid[numRows, numCols];
		
		_gridHolders = new GameObject[numRows, numCols];
		
		float firstGridX;
		float firstGridZ;
		
		firstGridX = pt_left.position.x + gridWidth * .5f;
		firstGridZ = pt_down.position.z + gridHeight * .5f;
		
		for(int ir=0; ir<numRows; ir++)
		{
			for(int ic=0; ic<numCols; ic++)
			{
				//instantiate grid
				if(clonedGrids != null && clonedGrids.GetLength(0) > ir && clonedGrids.GetLength(1) > ic)
				{	
					// Cloned cells are reused by reference where the clone covers this index;
					// cells outside its bounds, or all cells when it is null, are created fresh
					// with no owner.
					_grids[ir,ic] = clonedGrids[ir,ic] ;
				}
				else
				{
					_grids[ir,ic] = new GridSystemSpace.Grid(ir,ic,null);
				}
				
				// Checkerboard: (row + col) even picks p_grid1, e.g. (0,0) and (1,1), while (0,1)
				// picks p_grid2.
				Transform gridSelected = ir%2 == 0 && ic%2 ==0 ||  ir%2 ==1 && ic%2 ==1 ? p_grid1 : p_grid2;
				
				// The tile is centred on its cell 0.02 below the system's y, scaled on x and z to
				// the cell size and parented to the system.
				Transform gridHolder = Instantiate(gridSelected, new Vector3(firstGridX + ic * gridWidth, transform.position.y-0.02f , firstGridZ + ir * gridHeight), Quaternion.identity) as Transform;  
				gridHolder.localScale = new Vector3(gridWidth, 1, gridHeight);
				gridHolder.parent = transform;
				_gridHolders[ir,ic] = gridHolder.gameObject;
				
				
				
			}
		}
		
		
		switch(autoGenUnavailableGridsMode)
		{
		case AutoGenerateUnavailableGridsMode.CenterGrids:
					for(int ir=0; ir<numRows; ir++)
					{
						for(int ic=0; ic<numCols; ic++)
						{
							// Interior test: a 4 by 4 board marks rows 1 to 2 by cols 1 to 2, four
							// cells; a board with fewer than 3 rows or columns marks none.
							if( ir != 0 && ir != numRows -1 && ic != 0 && ic!= numCols -1)
							{
								GridSystemSpace.Grid unavailableGrid = new GridSystemSpace.Grid(ir, ic, null);
								this.unavailableGrids.Add(unavailableGrid); 
								
							}
							
						}
						
					}
					
					
				break ; 
		}
		
		// Paints every unavailable cell red, including entries added before this call.
		for(int z =0; z<unavailableGrids.Count; z++)
		{
			setGridHolderColor(_gridHolders[unavailableGrids[z].row, unavailableGrids[z].col], false);
		}
		
	}

	/// <summary>
	/// The object's rotationState must match the one used at placement, because the footprint is
	/// rebuilt from the stored anchor; if that check fails it only logs and the cells stay owned.
	/// Objects that were never registered are ignored.
	/// </summary>
	public void unregisterGridObject(GridObject go)
	{
		if(_registeredTopLeftGrids.ContainsKey(go))
		{
			GridSystemSpace.Grid[] checkGrids = areGridsAvailable(go, go.rotationState, _registeredTopLeftGrids[go].row, _registeredTopLeftGrids[go].col);
			
			if(checkGrids != null)
			{
				unregisterGridObjectInGrids(go, checkGrids);
			}
			else
			{
				Debug.Log("...registered grids contain conflicting data");
			}
		}
		else
		{
		}
	}

	/// <summary>
	/// Clears ownership only when the object is registered and removes the registration first, so a
	/// second call does nothing; permeable objects are never registered and so never clear cells.
	/// </summary>
	private void unregisterGridObjectInGrids(GridObject go, GridSystemSpace.Grid[] targetGrids)
	{
		if(_registeredTopLeftGrids.ContainsKey(go))
		{
			_registeredTopLeftGrids.Remove(go);
			
			for(int z=0; z<targetGrids.Length; z++)
			{
				targetGrids[z].ownedGridObject = null;
			}
		}
		else
		{
		}
	}
	
	
	public bool setGridObjectToGrids(GridObject go)
	{
		// Anchors at the cell nearest the object's current top-left point for its current
		// rotation.
		GridSystemSpace.Grid g = getNearestGrid(go);
		
		return setGridObjectToGrids(go, g.row, g.col);
	}
	
	public bool setGridObjectToGrids(GridObject go,int topLeftRow, int topLeftCol)
	{
		// A null footprint means nothing changes and false is returned.
		GridSystemSpace.Grid[] checkGrids = areGridsAvailable(go, go.rotationState, topLeftRow, topLeftCol);
		
		if(checkGrids != null)
		{
			// Permeable objects skip ownership and registration and only get occupyingGrids set
			// below.
			if(!go.isPermeable)
			{
				// The old cells are released before the new ones are claimed, so a cell shared by
				// the old and new footprints ends up owned rather than cleared.
				if(go.occupyingGrids.Length > 0)
				{
					unregisterGridObjectInGrids(go, go.occupyingGrids);
				}
				
				_registeredTopLeftGrids[go] = _grids[topLeftRow, topLeftCol]; 
				
				for(int z=0; z<checkGrids.Length; z++)
				{
					checkGrids[z].ownedGridObject = go;
				}
			}
				
			go.occupyingGrids = checkGrids;
			
			return true;
			
		}
		else
		{
			return false;
		}
		
	}
	
	public GridSystemSpace.Grid[] attachGridObjectToNearestGrid(GridObject go, float posY, bool showGridsAvailable)
	{
		GridSystemSpace.Grid g = getNearestGrid(go);
		
		// Snaps to the anchor cell's centre, then replaces the height with posY.
		go.transform.position = getGridPosition(g);
		go.transform.position = new Vector3(go.transform.position.x, posY, go.transform.position.z);
		
		if(showGridsAvailable)
		{
			GridSystemSpace.Grid[] checkGrids = areGridsAvailable(go, go.rotationState, g.row, g.col);
			
			if(checkGrids != null)
			{
				foreach(GridSystemSpace.Grid c in checkGrids)		
				{
					setGridHolderColor(_gridHolders[c.row, c.col], true);
				}			
				return checkGrids;
			}
			else
			{
				// The footprint is blocked: collect the part of it that lies on the board,
				// dropping rows below 0 and columns past the last, and tint those cells red.
				List<GridSystemSpace.Grid> collidedGrids = new List<GridSystemSpace.Grid>();
				int[] adjustedGridNumbers = getAdjustedGridObjectGridNumbers(go, go.rotationState);
				
				for(int r=0; r< adjustedGridNumbers[0]; r++)
				{
					int nearGridPointRow = g.row - r ;
					
					if(nearGridPointRow < 0)
						continue;
					
					for(int c=0; c< adjustedGridNumbers[1]; c++)
					{
						int nearGridPointCol = g.col + c;
						
						if(nearGridPointCol > numCols -1 )
							continue;
						
						collidedGrids.Add(_grids[nearGridPointRow, nearGridPointCol]);
					}
				}
				
				foreach(GridSystemSpace.Grid gg in collidedGrids)
				{
					setGridHolderColor(_gridHolders[gg.row, gg.col], false);
				}
				
				return null;
			}
			
		}
		else
		{
			return null;
		}
		
	}
	
	public bool checkGridObjectRotatable(GridObject go, bool turnRight)
	{
		int nextRotationState = go.getNextRotationState(turnRight);
		return checkGridObjectRotatable(go, nextRotationState);
	}
	public bool checkGridObjectRotatable(GridObject go, int toRotationState)
	{
		// Rotation is allowed only when the object, turned to that state at its present position,
		// has a valid anchor whose footprint is free.
		GridSystemSpace.Grid nearGrid = getNearestGridIfValid(go, toRotationState); 
		
		if(nearGrid == null)
		{
			return false;
		}
		else
		{
			GridSystemSpace.Grid[] checkGrids = areGridsAvailable(go, toRotationState, nearGrid.row, nearGrid.col); 
			return (checkGrids != null); 
		}
	}

	/// <summary>
	/// The footprint runs from topLeftRow downward over nR rows and from topLeftCol rightward over
	/// nC columns, with nR and nC swapped for rotations 1 and 3. For example, a 2 by 3 object at
	/// rotation 0 anchored at (4,1) covers rows 4 and 3 by cols 1 to 3. Returns those cells row by
	/// row, or null if any cell is off the board or blocked.
	/// </summary>
	public GridSystemSpace.Grid[] areGridsAvailable(GridObject go, int attemptedRotationState,  int topLeftRow, int topLeftCol)
	{
		
		if(topLeftRow < 0 || topLeftCol < 0 || topLeftRow > numRows -1 || topLeftCol > numCols -1 )
		{
			Debug.Log("Attempted row/col is out of boundary"); 
			return null;
		}
		
		// Sized from the unrotated counts, whose product equals that of the swapped ones.
		GridSystemSpace.Grid[] gridsOver = new GridSystemSpace.Grid[go.numColOccupied * go.numRowOccupied];
		
		int[] adjustedGridNumbers = getAdjustedGridObjectGridNumbers(go, attemptedRotationState);
		
		int g = 0;
		for(int r=0; r< adjustedGridNumbers[0]; r++)
		{
			int nearGridPointRow = topLeftRow - r ;
			
			if(nearGridPointRow < 0)
				return null;
			
			for(int c=0; c< adjustedGridNumbers[1]; c++)
			{
				int nearGridPointCol = topLeftCol + c;
				
				if(nearGridPointCol > numCols -1)
					return null;
				
				// A cell owned by this same object passes, so an object can be rechecked in place;
				// a cell owned by another object blocks unless this object is permeable, and an
				// unavailable cell with no owner always blocks.
				if(!isGridAvailable(nearGridPointRow, nearGridPointCol))
				{
					
					if(_grids[nearGridPointRow, nearGridPointCol].ownedGridObject)
					{
						if(_grids[nearGridPointRow, nearGridPointCol].ownedGridObject != go && !go.isPermeable)
							return null;
					}
					else
					{

						
						return null;
					}
					
					
				}
				
				gridsOver[g] = _grids[nearGridPointRow, nearGridPointCol];
				g++;
				
				
			}
		}
		
		return gridsOver;
		
	}


	/*------------  Others -------------*/
	
	public bool isGridAvailable(int row, int col)
	{
		//out of boundary
		if(row < 0 || col < 0|| row > numRows -1 || col > numCols -1)
		{
			return false;
		}
		
		// Off-board coordinates were already rejected, so neighbour scans need no bounds checks;
		// after a linear scan of the unavailable list, a cell is free only when it has no owner.
		for(int i=0; i<unavailableGrids.Count; i++)
		{
			if(unavailableGrids[i].row == row&& unavailableGrids[i].col == col)
			{
				return false; 	
			}
		}
		
		return !(_grids[row, col].ownedGridObject);
	}

	/// <summary>
	/// Returns {row, col} pairs in row-major order, with a new array for each hit so the entries
	/// don't share storage.
	/// </summary>
	public List<int[]> getAllAvailableGrids()
	{
		List<int[]> availableGrids = new List<int[]>();
		
		int[] originals = new int[2];

		for (int row=0; row<numRows; row++)
		{
			for(int col=0; col<numCols; col++)
			{
				if(isGridAvailable(row, col))
				{
					originals = new int[2];
					originals[0] = row;
					originals[1] = col;
					availableGrids.Add(originals); 
				}
			}
		}
		
		return availableGrids; 
	}
	
	/// <summary>
	/// Scans the 3 by 3 block around (row, col), and off-board neighbours fail isGridAvailable and
	/// are skipped. The results are new Grid records rather than the board's own, so changing them
	/// leaves the board untouched.
	/// </summary>
	public List<GridSystemSpace.Grid> getAvailableSurroundingGrids(int row, int col, bool includeCenterCell)
	{
		List<GridSystemSpace.Grid> availableSurroundingGrids = new List<GridSystemSpace.Grid>();
		
		for (int i=-1; i<2; i++)
		{
			for(int j=-1; j<2; j++)
			{
				if(!includeCenterCell && i ==0 && j ==0)
				{
					continue;
				}
				if(isGridAvailable(row+i, col+j))
				{
					availableSurroundingGrids.Add(new GridSystemSpace.Grid(row+i, col+j, null)); 
				}
			}
		}
		
		return availableSurroundingGrids; 
	}
	
	public GridSystemSpace.Grid getNearestGrid(GridObject go)
	{
		return getNearestGrid(go, go.rotationState);
	}
	
	/// <summary>
	/// Converts the top-left point to cell indices, first clamping points left of or below the area
	/// to 0. The indices are then clamped so the whole footprint fits: the row is kept at nR-1 or
	/// more so it can extend down, and the col at numCols-nC or less. Example: with cell size 2, a
	/// point 7.3 right of pt_left gives col 3, and with nC 2 on 5 columns the cap is 3, so it stays
	/// 3.
	/// </summary>
	public GridSystemSpace.Grid getNearestGrid(GridObject go, int attemptedRotationState)
	{
		Vector3 topLeftPoint = go.getTopLeftGridPoint(attemptedRotationState);
		
		float distX = Mathf.Clamp(topLeftPoint.x - pt_left.position.x, 0, float.PositiveInfinity);
		float distZ = Mathf.Clamp(topLeftPoint.z - pt_down.position.z, 0, float.PositiveInfinity);    
		
		int[] adjustedGridNumbers = getAdjustedGridObjectGridNumbers(go, attemptedRotationState);
		return _grids[Mathf.Clamp((int)(distZ / gridHeight) , adjustedGridNumbers[0]-1, numRows-1), Mathf.Clamp((int)(distX / gridWidth), 0, numCols-adjustedGridNumbers[1])];    
		
	} 
	
	
	/// <summary>
	/// Maps a world point to the cell containing it, or to the nearest edge cell when the point is
	/// outside the area.
	/// </summary>
	public GridSystemSpace.Grid getNearestGrid(float posX, float poxZ)
	{
		float distX = Mathf.Clamp(posX - pt_left.position.x, 0, float.PositiveInfinity);
		float distZ = Mathf.Clamp(poxZ - pt_down.position.z, 0, float.PositiveInfinity);
		
		return _grids[Mathf.Clamp((int)(distZ / gridHeight), 0, numRows-1), Mathf.Clamp((int)(distX / gridWidth), 0, numCols-1)];
		
	}
	
	/// <summary>
	/// Unlike getNearestGrid this does not clamp. A point left of, below or above the area gives
	/// null, and so does an anchor whose footprint would leave the board or a blocked footprint.
	/// </summary>
	public GridSystemSpace.Grid getNearestGridIfValid(GridObject go, int attemptedRotationState)
	{ 
		Vector3 topLeftPoint = go.getTopLeftGridPoint(attemptedRotationState);
		
		float distX = topLeftPoint.x - pt_left.position.x;
		float distZ = topLeftPoint.z - pt_down.position.z;    

		int[] adjustedGridNumbers = getAdjustedGridObjectGridNumbers(go, attemptedRotationState);

		// The casts truncate toward zero, so small negative distances would land in row or column
		// 0 without the check below.
		int nearestGridRow_topLeft = (int)(distZ / gridHeight) ;
		int nearestGridCol_topLeft = (int)(distX / gridWidth); 
		
		if(distX < 0 || distZ < 0 || distZ > _areaHeight)
		{
			return null;
		}
		
		if( nearestGridRow_topLeft >= adjustedGridNumbers[0]-1 && nearestGridRow_topLeft <= numRows-1
			&&  nearestGridCol_topLeft >= 0 && nearestGridCol_topLeft <= numCols-adjustedGridNumbers[1] 
			&& areGridsAvailable(go, attemptedRotationState, nearestGridRow_topLeft, nearestGridCol_topLeft) != null)
		{
			return _grids[nearestGridRow_topLeft, nearestGridCol_topLeft]; 
		}
		else
		{
			return null;
		}
		
	}
	
	/// <summary>
	/// Same footprint as areGridsAvailable around the nearest anchor, but off-board cells are
	/// skipped and availability is not checked, so the result can hold fewer than nR times nC
	/// cells.
	/// </summary>
	public GridSystemSpace.Grid[] getGridsOver(GridObject go)
	{
		GridSystemSpace.Grid nearestGrid = getNearestGrid(go);
		
		List<GridSystemSpace.Grid> tempGridsOver = new List<GridSystemSpace.Grid>();
		int[] adjustedGridNumbers = getAdjustedGridObjectGridNumbers(go, go.rotationState); 
		
		for(int r=0; r< adjustedGridNumbers[0]; r++)
		{
			int nearGridPointRow = nearestGrid.row - r ;
			
			if(nearGridPointRow < 0)
				continue;
			
			
			for(int c=0; c< adjustedGridNumbers[1]; c++)
			{
				
				int nearGridPointCol = nearestGrid.col + c;
				
				if(nearGridPointCol > numCols -1 )
					continue;
				
				tempGridsOver.Add(_grids[nearGridPointRow, nearGridPointCol]);
				
			}
		}

		GridSystemSpace.Grid[] gridsOver = new GridSystemSpace.Grid[tempGridsOver.Count];
		
		for(int z=0; z<tempGridsOver.Count; z++)
		{
			gridsOver[z] = tempGridsOver[z]; 
		}
		
		return gridsOver;
		
	}
	
	/// <summary>
	/// Returns {rows, cols} of the footprint for a rotation state: 0 and 2 keep the object's
	/// counts, 1 and 3 swap them, and any other value gives {0, 0}.
	/// </summary>
	private int[] getAdjustedGridObjectGridNumbers(GridObject go, int attemptedRotationState)
	{
		int nR = 0;
		int nC = 0;
		
		switch (attemptedRotationState)
		{
			case 0:
			case 2:
			nR = go.numRowOccupied;
			nC = go.numColOccupied;
			break;
			case 1:
			case 3:
			nR = go.numColOccupied;
			nC = go.numRowOccupied;
			break;
		}
		return new int[]{nR, nC};
		
	}
	
	public Vector3 getNearesGridPosition(GridObject go)
	{
		return getGridPosition(getNearestGrid(go));
	}
	
	/// <summary>
	/// Cell centre at the system's height; e.g. col 3 with width 2 and pt_left at x 0 gives x 7.
	/// </summary>
	public Vector3 getGridPosition(GridSystemSpace.Grid grid)
	{
		
		return new Vector3( ( 0.5f + grid.col ) * gridWidth +  pt_left.position.x, transform.position.y, ( 0.5f + grid.row ) * gridHeight +  pt_down.position.z);
	}
	
	public void showGridHolders(bool show)
	{
		// Holders exist only after populateGrids has run.
		if(_gridHolders != null)	
		{
			for(int r=0; r<numRows; r++)
			{
				for(int c=0; c<numCols; c++)						
				{
					_gridHolders[r,c].active = show;
				}
			}
			
		}
	}
	
	public void resetAllGridHoldersColor(bool resetUnavailableGrids)
	{
		for(int r=0; r<numRows; r++)
		{
			for(int c=0; c<numCols; c++)						
			{
				// A fully transparent default hides the holders instead of tinting them.
				if(defaultGridColor.a == 0)
				{
					_gridHolders[r,c].active = false;

				}
				else
				{
					_gridHolders[r,c].renderer.material.SetColor("_TintColor", defaultGridColor); 

				}

			}
		}
		
		//if chose not to reset the unavailable grids, should re-color it to red
		if(!resetUnavailableGrids)
		{
			for(int i=0; i<unavailableGrids.Count; i++)
			{
				setGridHolderColor(_gridHolders[unavailableGrids[i].row, unavailableGrids[i].col], false);		
			}
		}
	}
	
	
	public void resetAllGridHoldersColor()
	{
		resetAllGridHoldersColor(false);
	}
	
	/// <summary>
	/// Reactivates the holder, so a red or green tint shows even where a zero-alpha default hid it,
	/// then sets _TintColor to green for available or red for blocked, both at 0.3 alpha.
	/// </summary>
	private void setGridHolderColor(GameObject go, bool showGridAvailable)
	{
		go.active = true;
		
		Material m = go.renderer.material;
		
		if(showGridAvailable)
		{
			m.SetColor("_TintColor", new Color(0,1,0,0.3f));
		}
		else
		{
			m.SetColor("_TintColor", new Color(1,0,0,0.3f));
		}
	}

	/// <summary>
	/// Editor outline drawn straight from the marker transforms, so it works before init; it
	/// recomputes the cell size itself and marks the pt_left x, pt_up z corner with a red sphere.
	/// </summary>
	void OnDrawGizmos() 
	{
	    Gizmos.color = Color.cyan;
	    Gizmos.DrawLine(new Vector3(pt_left.position.x, 0, pt_up.position.z), new Vector3(pt_right.position.x, 0, pt_up.position.z));
	    Gizmos.DrawLine(new Vector3(pt_left.position.x, 0, pt_down.position.z), new Vector3(pt_right.position.x, 0, pt_down.position.z));
	    Gizmos.DrawLine(new Vector3(pt_left.position.x, 0, pt_down.position.z), new Vector3(pt_left.position.x, 0, pt_up.position.z));
	    Gizmos.DrawLine(new Vector3(pt_right.position.x, 0, pt_down.position.z), new Vector3(pt_right.position.x, 0, pt_up.position.z));
		
		
		float areaWidth = pt_right.position.x - pt_left.position.x;
		float areaHeight = pt_up.position.z - pt_down.position.z;
		
		float gridww = areaWidth / numCols;
		float gridhh = areaHeight / numRows;
	    	 
	      Gizmos.color = Color.white;
	      for(int i=1; i<numRows; i++) 
	      {
	    	  Gizmos.DrawLine(new Vector3(pt_left.position.x, 0, pt_down.position.z+i*gridhh), new Vector3(pt_right.position.x, 0, pt_down.position.z+i*gridhh));
	      }
	      for(int j=1; j<numCols; j++) 
	      {
	    	  Gizmos.DrawLine(new Vector3(pt_left.position.x+j*gridww, 0, pt_down.position.z),new Vector3(pt_left.position.x+j*gridww, 0, pt_up.position.z));
	      }
	      Gizmos.color = Color.red;
  	      Gizmos.DrawSphere(new Vector3(pt_left.position.x , 0, pt_up.position.z), .5f);   	
	}

	/// <summary>
	/// Returns the live cell array, so changes made through it affect the board.
	/// </summary>
	public GridSystemSpace.Grid[,] getGrids()
	{
		return _grids;
	}

} 
