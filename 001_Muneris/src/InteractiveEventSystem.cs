using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// When the saved next-event time has come, puts a random event from XML/InteractiveEventData at
/// a random EventPoint of the store; tapping it finishes the event, pays its gifts (through
/// OnFinishInteractiveEvent) and sets the next event time.
/// </summary>
public class InteractiveEventSystem : MonoBehaviour {

	public static event Action<InteractiveEventData, Vector3> OnFinishInteractiveEvent;

	public float minMinutesToNextEvent = 5f;
	public float maxMinutesToNextEvent = 15f;
	public string eventPrefabFolder = "prefabs/interactiveEvents/";

	private static string _DataPath = "XML/InteractiveEventData";
	private static List<InteractiveEventData> _Datas;
	private static InteractiveEventSystem _Instance;

	private InteractiveEventItem _activeEvent;

	void Awake() {
		_Instance = this;
		if (_Datas == null)
			_Datas = GameSerializer.DeserializeObject2<List<InteractiveEventData>>(((TextAsset)Resources.Load(_DataPath)).text);
	}

	/// <summary>
	/// chance is a percentage.
	/// </summary>
	public static bool CanGetPremiumCoins(float chance) {
		return UnityEngine.Random.Range(0f, 100f) < chance;
	}

	void Update() {
		if (_activeEvent != null || !GameData.IsHostPlayer || GameController.State != GameState.InProgress ||
		    Store.CurrentStore == null || Store.CurrentStore.state != StoreState.Running)
			return;
		// Steps 9 and 10 are the first customer's visit (Customer finishes them): one is let in while none is there.
		if ((TutorSystem.checkNeedTutor(9) || TutorSystem.checkNeedTutor(10)) && Store.CurrentStore.customers.Count == 0)
			Store.CurrentStore.addCustomer();
		// The tutorial's step 11 is the first event; otherwise events wait for the end of the tutorial.
		if (!TutorSystem.FinishedAllTutor() && !TutorSystem.checkNeedTutor(11))
			return;
		if (DateTime.Now < GameData.InteractiveEventNextActiveData.nextInteractiveEventDateTime)
			return;

		UnityEngine.Object[] points = FindObjectsOfType(typeof(EventPoint));
		if (points.Length == 0 || _Datas.Count == 0)
			return;

		InteractiveEventData data = _Datas[UnityEngine.Random.Range(0, _Datas.Count)];
		Transform point = ((EventPoint)points[UnityEngine.Random.Range(0, points.Length)]).transform;

		GameObject go = (GameObject)Instantiate(Resources.Load(eventPrefabFolder + data.ID));
		go.transform.position = point.position;
		_activeEvent = go.GetComponent<InteractiveEventItem>();
		_activeEvent.data = data;

		TutorSystem.ShowGameTips(TipsType.InteractiveEvent);
	}

	public static void FinishEvent(InteractiveEventItem item) {
		if (_Instance == null || item != _Instance._activeEvent)
			return;
		_Instance._activeEvent = null;

		GameData.InteractiveEventNextActiveData.nextInteractiveEventDateTime =
			DateTime.Now.AddMinutes(UnityEngine.Random.Range(_Instance.minMinutesToNextEvent, _Instance.maxMinutesToNextEvent));
		GameData.SaveInteractiveEventData();

		Vector3 pos = item.transform.position;
		Destroy(item.gameObject);

		if (OnFinishInteractiveEvent != null)
			OnFinishInteractiveEvent(item.data, pos);
	}
}
