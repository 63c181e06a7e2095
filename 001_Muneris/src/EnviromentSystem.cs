/*
 * Shows at each grow place the building from XML/EnviromentBuildingData with the highest unlockLv
 * not above the given level. showBuilding swaps the model under every grow place transform named
 * like the entry. It skips the swap when the same model path is already recorded for that place.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The town around the café: each grow place shows the highest building its data unlocks at
/// the player's level (XML/EnviromentBuildingData), and the buildings grow as the player levels up.
/// </summary>
public class EnviromentSystem : MonoBehaviour {

	public Transform[] growPlaces;

	private static string _DataPath = "XML/EnviromentBuildingData";
	private static EnviromentSystem _Instance;

	private List<EnviromentBuildingData> _datas;
	private Dictionary<string, string> _shownModels = new Dictionary<string, string>();

	void Awake() {
		_Instance = this;
		_datas = GameSerializer.DeserializeObject2<List<EnviromentBuildingData>>(((TextAsset)Resources.Load(_DataPath)).text);
	}

	public static void InitEnvSystem(int lv) {
		// Clearing the record forces every grow place to be rebuilt, even one that already shows
		// the right model.
		_Instance._shownModels.Clear();
		updateEnvByLv(lv);
	}

	public static void updateEnvByLv(int lv) {
		foreach (EnviromentBuildingData ebd in _Instance._datas) {
			BuildingData best = null;
			foreach (BuildingData bd in ebd.buildingData) {
				// With unlockLv values 1, 5 and 10 at level 7, 5 is chosen; on equal levels the
				// first one listed is kept.
				if (bd.unlockLv <= lv && (best == null || bd.unlockLv > best.unlockLv))
					best = bd;
			}
			// A place with nothing unlocked yet keeps what it has.
			if (best != null)
				_Instance.showBuilding(ebd.growPlace, best);
		}
	}

	private void showBuilding(string growPlace, BuildingData bd) {
		if (_shownModels.ContainsKey(growPlace) && _shownModels[growPlace] == bd.buildingModelPath)
			return;

		foreach (Transform place in growPlaces) {
			if (place.name != growPlace)
				continue;

			foreach (Transform child in place.GetComponentsInChildren<Transform>()) {
				// Only direct children are removed; Destroy takes effect at the end of the frame.
				if (child != place && child.parent == place)
					Destroy(child.gameObject);
			}

			GameObject go = (GameObject)Instantiate(Resources.Load(bd.buildingModelPath));
			go.name = bd.buildingName;
			go.transform.parent = place;
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;
			_shownModels[growPlace] = bd.buildingModelPath;
		}
	}
}
