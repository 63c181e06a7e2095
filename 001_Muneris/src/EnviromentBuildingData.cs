/*
 * Plain data: a growPlace name with an array of building records, each holding unlock level, name
 * and model path.
 */
using UnityEngine;

public class BuildingData {
	public int unlockLv;
	public string buildingName;
	public string buildingModelPath;
}

public class EnviromentBuildingData {
	public string growPlace;
	public BuildingData[] buildingData;
}
