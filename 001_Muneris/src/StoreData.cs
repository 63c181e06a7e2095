using System.Collections.Generic;

/// <summary>
/// Saved layout of the store: its size in grid cells, popularity, the placed items and the
/// products on counters and creators.
/// </summary>
public class StoreData {
	public int numCols;
	public int numRow;
	public float popularity;
	public List<ParkingItemData> parkingItemDatas = new List<ParkingItemData>();
	public List<ProductPoolData> productPoolDatas = new List<ProductPoolData>();
	public List<ProductLifeCycleData> productLifeCycleDatas = new List<ProductLifeCycleData>();
}
