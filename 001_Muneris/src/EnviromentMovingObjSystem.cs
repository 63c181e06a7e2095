/*
 * Spawns passers-by and cars along street paths whose unlockLv is at most the player's level. Each
 * Update after a random wait spawns at most one of each kind, while its active count is below its
 * cap. finishMotion lowers that count again when an object ends its motion.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends passers-by and cars along the street paths unlocked at the player's level, keeping at
/// most a set number of each on the way.
/// </summary>
public class EnviromentMovingObjSystem : MonoBehaviour {

	public MovingPath[] peoplePaths;
	public MovingPath[] carPaths;
	public GameObject[] people;
	public EnviromentCarGenerator carGenerator;
	public int maxNumPeople = 3;
	public int maxNumCars = 1;
	public float minGenInterval = 2f;
	public float maxGenInterval = 6f;

	private static EnviromentMovingObjSystem _Instance;

	/// <summary>
	/// Indexed by the cast EnvMovingObjType; the two slots are People and Car.
	/// </summary>
	private int[] _numActive = new int[2];
	private float _nextGenTime;

	void Awake() {
		_Instance = this;
	}

	public static void finishMotion(EnvMovingObjType emot) {
		_Instance._numActive[(int)emot]--;
	}

	void Update() {
		if (Time.time < _nextGenTime)
			return;
		// The next time is set before the caps are checked, so a full street still waits a new
		// interval.
		_nextGenTime = Time.time + Random.Range(minGenInterval, maxGenInterval);

		if (_numActive[(int)EnvMovingObjType.People] < maxNumPeople)
			gen(EnvMovingObjType.People, peoplePaths, new List<GameObject>(people));

		if (_numActive[(int)EnvMovingObjType.Car] < maxNumCars) {
			List<GameObject> cars = new List<GameObject>();
			foreach (GameObject car in carGenerator.car) {
				if (car.GetComponent<EnviromentCarInfo>().unlockLv <= GameData.CurrentPlayerData.playerLevel)
					cars.Add(car);
			}
			gen(EnvMovingObjType.Car, carPaths, cars);
		}
	}

	private void gen(EnvMovingObjType emot, MovingPath[] paths, List<GameObject> prefabs) {
		List<MovingPath> unlocked = new List<MovingPath>();
		foreach (MovingPath mp in paths) {
			if (mp.unlockLv <= GameData.CurrentPlayerData.playerLevel)
				unlocked.Add(mp);
		}
		// With no unlocked path or prefab nothing spawns and the count stays unchanged.
		if (unlocked.Count == 0 || prefabs.Count == 0)
			return;

		GameObject go = (GameObject)Instantiate(prefabs[Random.Range(0, prefabs.Count)]);
		go.transform.parent = transform;
		go.SetActiveRecursively(true);
		// Counted before initEnvMovingObj; each spawn needs a matching finishMotion or its slot
		// stays taken.
		_numActive[(int)emot]++;
		go.GetComponent<EnviromentMovingObjController>().initEnvMovingObj(emot, unlocked[Random.Range(0, unlocked.Count)]);
	}
}
