/*
 * Loads the staff catalogue, the ability limits and the saved staff, then moves each hired staff
 * through duty states on clock timers and mirrors those states as Staff objects in the current
 * store. Awake loads the data and hooks StaffServiceManager to customer events. Start polls the
 * timers every second, and Update hands out pending service jobs. ChangeDutyState is where the
 * timers are written; it then places, sleeps or removes the staff in the store, saves, and reports
 * how many on-duty staff are asleep. The data is static, so OnDestroy clears scene state only when
 * it runs on the live instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds the staff tables and the saved staff, runs their duty timers (working, sleeping, resting)
/// and keeps the on-duty staff in the store. Lives in the store scene; its data is static.
/// </summary>
public class StaffManager : MonoBehaviour
{
	public static event Action OnXMLInited;
	public static event Action<string> OnFinishHireStaff;
	public static event Action<string> OnWakeUpStaff;
	public static event Action<string> OnRecoveredStaff;
	/// <summary>
	/// Carries the number of on-duty staff that are Sleeping or WaitWakeUp, and is raised only when
	/// that number changes.
	/// </summary>
	public static event Action<int> OnHaveStaffSleeping;

	public static string SaveFileName = "StaffSaveDatas_versioned.xml";
	public static string StaffPrefabPath = "prefabs/staff/";
	/// <summary>
	/// Work seconds a staff has before workSecPerHealth is added for each health point.
	/// </summary>
	public static int BaseWorkingTime = 1800;

	public static List<StaffData> StaffDatas = new List<StaffData>();
	public static Dictionary<string, StaffData> StaffDatasMap = new Dictionary<string, StaffData>();
	public static Dictionary<string, StaffSaveData> StaffSaveDatas = new Dictionary<string, StaffSaveData>();
	public static Dictionary<StaffAbilityType, StaffAbilityLimitData> StaffAbilityLimitDatas = new Dictionary<StaffAbilityType, StaffAbilityLimitData>();
	/// <summary>
	/// On-duty staff that are Working; StaffServiceManager picks idle staff from this list.
	/// </summary>
	public static List<Staff> OnDutyActiveStaffs = new List<Staff>();

	/// <summary>
	/// Staff objects in the store by staff ID, awake or asleep; lookups test the object as well as
	/// the key.
	/// </summary>
	private static Dictionary<string, Staff> _Staffs = new Dictionary<string, Staff>();
	private static StaffManager _Instance;
	private static bool _IsPathFindingInited;
	private static bool _IsInFurnishSys;
	/// <summary>
	/// -1 is never a real count, so the first checkSleepingStaffs always raises
	/// OnHaveStaffSleeping.
	/// </summary>
	private static int _LastNumSleepingStaffs = -1;

	#region life cycle
	void Awake()
	{
		_Instance = this;
		// Data loads before the listeners are added and before OnXMLInited fires, so its handlers
		// can already read StaffDatas and StaffSaveDatas.
		LoadDatas();
		StaffServiceManager.AddListeners();

		if(OnXMLInited != null)
		{
			OnXMLInited();
		}
	}

	void Start()
	{
		// The first check comes one second after Start, then one every second; timers are compared
		// with the current time, so a late tick only delays a change.
		InvokeRepeating("checkDutyStates", 1f, 1f);
	}

	void Update()
	{
		// Jobs are handed out only once path finding has started and the staff are not frozen as
		// furniture in design mode.
		if(_IsPathFindingInited && !_IsInFurnishSys)
		{
			StaffServiceManager.AssignPendingTasks();
		}
	}

	void OnDestroy()
	{
		StaffServiceManager.RemoveListeners();
		// Listener removal always runs; the shared scene state is cleared only by the instance
		// that is still registered.
		if(_Instance == this)
		{
			_Instance = null;
			_Staffs.Clear();
			OnDutyActiveStaffs.Clear();
			_IsPathFindingInited = false;
			_IsInFurnishSys = false;
			_LastNumSleepingStaffs = -1;
		}
	}

	/// <summary>
	/// Unlike OnDestroy, this also drops the loaded tables and saves; _Instance and event
	/// subscribers are left untouched.
	/// </summary>
	public static void Reset()
	{
		StaffDatas = new List<StaffData>();
		StaffDatasMap = new Dictionary<string, StaffData>();
		StaffSaveDatas = new Dictionary<string, StaffSaveData>();
		StaffAbilityLimitDatas = new Dictionary<StaffAbilityType, StaffAbilityLimitData>();
		OnDutyActiveStaffs = new List<Staff>();
		_Staffs = new Dictionary<string, Staff>();
		_IsPathFindingInited = false;
		_IsInFurnishSys = false;
		_LastNumSleepingStaffs = -1;
	}
	#endregion

	#region data
	public static void LoadDatas()
	{
		StaffDatas = GameSerializer.DeserializeObject2<List<StaffData>>(((TextAsset)Resources.Load("XML/StaffData")).text);
		StaffDatasMap = new Dictionary<string, StaffData>();
		foreach(StaffData sd in StaffDatas)
		{
			// A repeated staffID replaces the earlier row in the map, while both rows stay in
			// StaffDatas.
			StaffDatasMap[sd.staffID] = sd;
		}

		StaffAbilityLimitDatas = new Dictionary<StaffAbilityType, StaffAbilityLimitData>();
		foreach(StaffAbilityLimitData sald in GameSerializer.DeserializeObject2<List<StaffAbilityLimitData>>(((TextAsset)Resources.Load("XML/StaffAbilityLimitData")).text))
		{
			// One limit row per ability type; a repeated type keeps the last row.
			StaffAbilityLimitDatas[sald.abilityType] = sald;
		}

		List<StaffSaveData> saves = null;
		// The host player reads its own save file, which is created from the default saves the
		// first time. Anyone else reads a neighbour's decrypted save, or gets an empty list.
		if(GameData.IsHostPlayer)
		{
			if(!File.Exists(CrossPlatformManager.DocumentRoot() + SaveFileName))
			{
				GameSerializer.SerializeObject(loadDefaultSaves(), CrossPlatformManager.DocumentRoot() + SaveFileName, true);
			}
			saves = ServerSyncController.GetInstanceFromVersionedSave<List<StaffSaveData>>(SaveFileName);
			if(saves == null)
			{
				// An unreadable save flags critical data as corrupted, marks the versioned save
				// dirty, and writes the defaults to disk in its place.
				GameData.IsCriticalDataCorrupted = true;
				ServerSyncController.MarkVersionedSaveAsDirty(SaveFileName);
				saves = loadDefaultSaves();
				GameSerializer.SerializeObject(saves, CrossPlatformManager.DocumentRoot() + SaveFileName, true);
				FlurryController.LogEvent("Data Recovery", "Data Type", "Staff Data");
			}
		}
		else
		{
			VersionedSave vs;
			if(ServerSyncController.NeighbourSaves.TryGetValue(SaveFileName, out vs) && vs != null)
			{
				saves = GameSerializer.DeserializeObject2<List<StaffSaveData>>(SecurityUtils.Decrypt(vs.data));
			}
			if(saves == null)
			{
				saves = new List<StaffSaveData>();
			}
		}

		StaffSaveDatas = new Dictionary<string, StaffSaveData>();
		foreach(StaffSaveData ssd in saves)
		{
			// Saves whose ID is not in the catalogue are dropped, so every StaffSaveDatas key also
			// has a StaffDatasMap entry. ChangeDutyState and TrainStaff rely on this when they
			// index both maps without checks.
			if(StaffDatasMap.ContainsKey(ssd.staffID))
			{
				StaffSaveDatas[ssd.staffID] = ssd;
			}
		}
	}

	private static List<StaffSaveData> loadDefaultSaves()
	{
		return GameSerializer.DeserializeObject2<List<StaffSaveData>>(((TextAsset)Resources.Load("XML/DefaultStaffSaveData")).text);
	}

	public static void Save()
	{
		// Only the host writes; changes made while viewing a neighbour's store stay in memory.
		if(GameData.IsHostPlayer)
		{
			GameSerializer.SerializeObject(new List<StaffSaveData>(StaffSaveDatas.Values), CrossPlatformManager.DocumentRoot() + SaveFileName, true);
		}
	}

	public static int staffBaseWorkingTime()
	{
		return BaseWorkingTime;
	}

	/// <summary>
	/// Work seconds of a full power bar at level lv: the base time plus workSecPerHealth per health point.
	/// </summary>
	public static int TotalWorkTime(StaffData sd, int lv)
	{
		// With BaseWorkingTime 1800, health 3 and workSecPerHealth 600, a full bar lasts 1800 + 3
		// * 600 = 3600 seconds.
		return staffBaseWorkingTime() + sd.staffLvData[lv].health * sd.workSecPerHealth;
	}

	/// <summary>
	/// Work seconds a resting staff has got back so far: the bar refills fully in recoverNeedSec.
	/// </summary>
	public static float RestedWorkTime(StaffData sd, StaffSaveData ssd)
	{
		int total = TotalWorkTime(sd, ssd.currentLv);
		float restRemain = Mathf.Max(0, TimeManager.GetRemainingTime(ssd.restFinishTime));
		// Rest refills the bar linearly. With total 3600, recoverNeedSec 1200 and 300 s of rest
		// left, this gives 3600 - 300 * 3600 / 1200 = 2700. Once the rest is over, restRemain is 0
		// and the whole total comes back.
		return Mathf.Clamp(total - restRemain * total / sd.recoverNeedSec, 0, total);
	}

	public static void LeaveAppStaffRemainingTimeChecking()
	{
		foreach(StaffSaveData ssd in StaffSaveDatas.Values)
		{
			if(ssd.staffDutyState == StaffDutyState.Working)
			{
				// Working staff get their seconds left stored in workRemainingTime, rounded and
				// never negative, before the saves are written.
				ssd.workRemainingTime = (int)Mathf.Max(0, Mathf.Round(TimeManager.GetRemainingTime(ssd.workFinishTime)));
			}
		}
		Save();
	}
	#endregion

	#region duty states
	/// <summary>
	/// Moves a hired staff into state ss and sets the timers that state runs on.
	/// </summary>
	public static void ChangeDutyState(string staffID, StaffDutyState ss)
	{
		// Both lookups use the indexer, so an ID that is not hired, or not in the catalogue,
		// throws.
		StaffData sd = StaffDatasMap[staffID];
		StaffSaveData ssd = StaffSaveDatas[staffID];
		int total = TotalWorkTime(sd, ssd.currentLv);

		switch(ss)
		{
			case StaffDutyState.Working:
				// Coming from rest, the bar holds only what the rest has refilled so far.
				if(ssd.staffDutyState == StaffDutyState.ResttingAndRecoverPower)
				{
					ssd.workRemainingTime = (int)RestedWorkTime(sd, ssd);
				}
				// An empty bar starts with a full one; WakeUpStaff and RecoverStaff zero the bar
				// on purpose to reach this.
				if(ssd.workRemainingTime <= 0)
				{
					ssd.workRemainingTime = total;
				}
				ssd.workFinishTime = TimeManager.GetTargetDateTime(ssd.workRemainingTime);
				break;
			case StaffDutyState.Sleeping:
				// Sleep starts when the work time ran out, which may lie in the past after a long absence.
				DateTime sleepStart = ssd.staffDutyState == StaffDutyState.Working && ssd.workFinishTime < TimeManager.GetCurrentDateTime()
					? ssd.workFinishTime : TimeManager.GetCurrentDateTime();
				ssd.workRemainingTime = 0;
				// Rest lasts recoverNeedSec from the moment sleep started, so after a long absence
				// it may already be over at the next check.
				ssd.restFinishTime = sleepStart.AddSeconds(sd.recoverNeedSec);
				break;
			case StaffDutyState.ResttingAndRecoverPower:
				if(ssd.staffDutyState == StaffDutyState.Working)
				{
					ssd.workRemainingTime = (int)Mathf.Max(0, TimeManager.GetRemainingTime(ssd.workFinishTime));
				}
				// Partial rest is proportional to the missing work. For example, total 3600, 2700
				// left and recoverNeedSec 1200 give (3600 - 2700) * 1200 / 3600 = 300 seconds.
				ssd.restFinishTime = TimeManager.GetTargetDateTime((int)((float)(total - ssd.workRemainingTime) * sd.recoverNeedSec / total));
				break;
			case StaffDutyState.FullPowerAndOffDuty:
				ssd.workRemainingTime = total;
				break;
			// No timer changes; the staff waits for WakeUpStaff or, once off duty, for its rest
			// timer.
			case StaffDutyState.WaitWakeUp:
				break;
		}

		// The new state is written only after the switch, because the cases above read the
		// previous state.
		ssd.staffDutyState = ss;
		updateStaffInStore(staffID);
		Save();
		checkSleepingStaffs();
	}

	/// <summary>
	/// Advances every staff whose timer ran out, whether or not the staff book is open.
	/// </summary>
	private void checkDutyStates()
	{
		foreach(StaffSaveData ssd in new List<StaffSaveData>(StaffSaveDatas.Values))
		{
			switch(ssd.staffDutyState)
			{
				case StaffDutyState.Working:
					// A negative remaining time means the deadline has passed.
					if(TimeManager.GetRemainingTime(ssd.workFinishTime) < 0)
					{
						ChangeDutyState(ssd.staffID, StaffDutyState.Sleeping);
					}
					break;
				case StaffDutyState.Sleeping:
					if(TimeManager.GetRemainingTime(ssd.restFinishTime) < 0)
					{
						// Once rested, an on-duty staff waits to be woken up, while an off-duty
						// staff is simply full.
						ChangeDutyState(ssd.staffID, ssd.isOnDuty ? StaffDutyState.WaitWakeUp : StaffDutyState.FullPowerAndOffDuty);
					}
					break;
				case StaffDutyState.WaitWakeUp:
				case StaffDutyState.ResttingAndRecoverPower:
					// These states end on their own only for staff that are off duty; an on-duty
					// WaitWakeUp staff stays until WakeUpStaff is called.
					if(!ssd.isOnDuty && TimeManager.GetRemainingTime(ssd.restFinishTime) < 0)
					{
						ChangeDutyState(ssd.staffID, StaffDutyState.FullPowerAndOffDuty);
					}
					break;
			}
		}
		// The count is checked even when nothing changed, so the first tick after loading
		// announces it.
		checkSleepingStaffs();
	}

	private static void checkSleepingStaffs()
	{
		int n = 0;
		foreach(StaffSaveData ssd in StaffSaveDatas.Values)
		{
			if(ssd.isOnDuty && (ssd.staffDutyState == StaffDutyState.Sleeping || ssd.staffDutyState == StaffDutyState.WaitWakeUp))
			{
				n++;
			}
		}

		if(n != _LastNumSleepingStaffs)
		{
			_LastNumSleepingStaffs = n;
			if(OnHaveStaffSleeping != null)
			{
				OnHaveStaffSleeping(n);
			}
		}
	}

	/// <summary>
	/// On duty a rested staff starts working; off duty a working staff starts resting. Sleeping staff
	/// keep sleeping either way.
	/// </summary>
	public static void SetStaffOnDuty(string staffID, bool isOnDuty, bool save)
	{
		StaffSaveData ssd = StaffSaveDatas[staffID];
		ssd.isOnDuty = isOnDuty;

		// A rested or resting staff put on duty starts working, and a working staff taken off duty
		// starts resting.
		if(isOnDuty && (ssd.staffDutyState == StaffDutyState.FullPowerAndOffDuty || ssd.staffDutyState == StaffDutyState.ResttingAndRecoverPower))
		{
			ChangeDutyState(staffID, StaffDutyState.Working);
		}
		else if(!isOnDuty && ssd.staffDutyState == StaffDutyState.Working)
		{
			ChangeDutyState(staffID, StaffDutyState.ResttingAndRecoverPower);
		}
		else
		{
			// No state change applies, for example to a sleeping staff, but the store and the
			// sleeping count still follow the new flag.
			updateStaffInStore(staffID);
			checkSleepingStaffs();
		}

		// ChangeDutyState already saves, so this flag matters mostly when only the duty flag
		// changed.
		if(save)
		{
			Save();
		}
	}

	public static void HireStaff(string staffID)
	{
		// A new hire starts at level 0 with a full bar, off duty, and is then put on duty, which
		// switches it to Working. Hiring an ID that is already hired replaces its save.
		StaffSaveData ssd = new StaffSaveData();
		ssd.staffID = staffID;
		ssd.currentLv = 0;
		ssd.staffDutyState = StaffDutyState.FullPowerAndOffDuty;
		ssd.workRemainingTime = TotalWorkTime(StaffDatasMap[staffID], 0);
		// Makes createStaff place the staff at the store door the first time.
		ssd.isFirstTimeOnDuty = true;
		StaffSaveDatas[staffID] = ssd;

		SetStaffOnDuty(staffID, true, true);

		if(OnFinishHireStaff != null)
		{
			OnFinishHireStaff(staffID);
		}
	}

	public static void TrainStaff(string staffID)
	{
		StaffData sd = StaffDatasMap[staffID];
		StaffSaveData ssd = StaffSaveDatas[staffID];
		// Requires a row for currentLv + 1. For example, health going from 3 to 5 with
		// workSecPerHealth 600 adds 1200 seconds.
		int extraWorkTime = (sd.staffLvData[ssd.currentLv + 1].health - sd.staffLvData[ssd.currentLv].health) * sd.workSecPerHealth;
		ssd.currentLv++;

		// The bar grows by the new health points; a full bar stays full.
		if(ssd.staffDutyState == StaffDutyState.Working)
		{
			ssd.workFinishTime = ssd.workFinishTime.AddSeconds(extraWorkTime);
		}
		else if(ssd.staffDutyState == StaffDutyState.FullPowerAndOffDuty)
		{
			ssd.workRemainingTime = TotalWorkTime(sd, ssd.currentLv);
		}

		// Refreshes speed and tips on the object in the store, if one exists.
		if(_Staffs.ContainsKey(staffID) && _Staffs[staffID])
		{
			_Staffs[staffID].updateAbilities();
		}
		Save();
	}

	/// <summary>
	/// Refills the power bar: a staff on duty works again at once, one off duty is fully rested.
	/// </summary>
	public static void RecoverStaff(string staffID)
	{
		StaffSaveData ssd = StaffSaveDatas[staffID];
		// Zeroing the bar and forcing FullPowerAndOffDuty first keeps the Working case from
		// reading rest progress or leftover time, so either target state ends with a full bar.
		ssd.workRemainingTime = 0;
		ssd.staffDutyState = StaffDutyState.FullPowerAndOffDuty;
		ChangeDutyState(staffID, ssd.isOnDuty ? StaffDutyState.Working : StaffDutyState.FullPowerAndOffDuty);

		if(OnRecoveredStaff != null)
		{
			OnRecoveredStaff(staffID);
		}
	}

	public static void WakeUpStaff(string staffID)
	{
		// A zero bar makes the Working case give a full bar.
		StaffSaveDatas[staffID].workRemainingTime = 0;
		ChangeDutyState(staffID, StaffDutyState.Working);

		if(OnWakeUpStaff != null)
		{
			OnWakeUpStaff(staffID);
		}
	}
	#endregion

	#region staff in store
	public static Staff GetActiveOrInactiveStaff(string staffID)
	{
		Staff s;
		// Unity's bool test also treats a destroyed object as missing.
		return _Staffs.TryGetValue(staffID, out s) && s ? s : null;
	}

	/// <summary>
	/// An on-duty staff stands in the store, awake and serving while Working, asleep otherwise; an
	/// off-duty staff leaves the store.
	/// </summary>
	private static void updateStaffInStore(string staffID)
	{
		StaffSaveData ssd = StaffSaveDatas[staffID];
		Staff staff = GetActiveOrInactiveStaff(staffID);

		// Off duty, or no store loaded: the object leaves the store, and its job is handed back to
		// the queue.
		if(!ssd.isOnDuty || !Store.CurrentStore)
		{
			if(staff)
			{
				OnDutyActiveStaffs.Remove(staff);
				staff.releaseTask();
				_Staffs.Remove(staffID);
				Destroy(staff.gameObject);
			}
			return;
		}

		if(!staff)
		{
			// Staff enter the store only once it has been laid out (from its first PrepareStaffs on).
			if(Store.CurrentStore.numStaffPreparation == 0)
			{
				return;
			}
			staff = createStaff(staffID);
			if(!staff)
			{
				return;
			}
		}

		// Only Working staff are awake and listed as active; every other state shows the staff
		// asleep.
		bool isActive = ssd.staffDutyState == StaffDutyState.Working;
		staff.sleep(!isActive);
		if(isActive && !OnDutyActiveStaffs.Contains(staff))
		{
			OnDutyActiveStaffs.Add(staff);
		}
		else if(!isActive)
		{
			OnDutyActiveStaffs.Remove(staff);
		}
	}

	private static Staff createStaff(string staffID)
	{
		GameObject prefab = Resources.Load(StaffPrefabPath + staffID) as GameObject;
		if(prefab == null)
		{
			Debug.LogWarning("No staff prefab: " + StaffPrefabPath + staffID);
			return null;
		}

		GameObject go = Instantiate(prefab) as GameObject;
		go.SetActiveRecursively(true);
		Staff staff = go.GetComponent<Staff>();
		StaffSaveData ssd = StaffSaveDatas[staffID];

		Store store = Store.CurrentStore;
		// A new hire's first placement is at the door's enter point. Later placements use a random
		// free cell, where grid[0] is the row along z and grid[1] the column along x. Otherwise
		// the staff keeps the prefab's position.
		if(ssd.isFirstTimeOnDuty && store.door)
		{
			go.transform.position = store.door.enterPoint.transform.position;
			ssd.isFirstTimeOnDuty = false;
		}
		else if(store.availableGrids != null && store.availableGrids.Count > 0)
		{
			int[] grid = store.availableGrids[UnityEngine.Random.Range(0, store.availableGrids.Count)];
			go.transform.position = new Vector3(grid[1] * Store.GridSize, 0, grid[0] * Store.GridSize);
		}

		staff.init(StaffDatasMap[staffID], ssd);
		// Follows the manager's flags, so a staff created during design mode stays still.
		staff.enablePathFinding(_IsPathFindingInited && !_IsInFurnishSys);
		_Staffs[staffID] = staff;
		return staff;
	}

	/// <summary>
	/// Called by the store before it opens; the store hears back through initialStaffPathCheckCompleted
	/// on the next frame, once every on-duty staff stands in the store.
	/// </summary>
	public static void InitReachableLists()
	{
		foreach(string id in new List<string>(StaffSaveDatas.Keys))
		{
			updateStaffInStore(id);
		}
		// The report waits one frame in a coroutine on the live instance, so a StaffManager must
		// be in the scene.
		_Instance.StartCoroutine(_Instance.reportStaffPathCheck());
	}

	private IEnumerator reportStaffPathCheck()
	{
		yield return null;
		Store.CurrentStore.initialStaffPathCheckCompleted();
	}

	public static void InitPathFinding()
	{
		// Until this is called, staff cannot walk and Update dispatches no jobs.
		_IsPathFindingInited = true;
		foreach(Staff s in _Staffs.Values)
		{
			if(s)
			{
				s.enablePathFinding(!_IsInFurnishSys);
			}
		}
	}

	public static void CancelAllPathChecking()
	{
		foreach(Staff s in _Staffs.Values)
		{
			if(s)
			{
				// Jobs are not released here; a task that is waiting on a walk then continues as
				// if the staff had arrived.
				s.stopWalking();
			}
		}
	}

	/// <summary>
	/// In design mode the staff stand still on their grid cells and can be moved like furniture.
	/// </summary>
	public static void IntegrateStaffsIntoFurnishSys()
	{
		_IsInFurnishSys = true;
		foreach(Staff s in _Staffs.Values)
		{
			if(s)
			{
				s.enablePathFinding(false);
				// Snaps to the nearest cell and puts y at 0; with GridSize 1, an x of 2.6 becomes
				// 3.
				s.transform.position = new Vector3(Mathf.Round(s.transform.position.x / Store.GridSize) * Store.GridSize, 0, Mathf.Round(s.transform.position.z / Store.GridSize) * Store.GridSize);
				// Only staff that carry a GridObject are registered with the furnishing grid.
				if(s.GetComponent<GridObject>())
				{
					Store.CurrentStore.furnishingSystem.registerGridObject(s.gameObject);
				}
			}
		}
	}

	public static void RemoveStaffsFromFurnishSys()
	{
		_IsInFurnishSys = false;
		foreach(Staff s in _Staffs.Values)
		{
			if(s)
			{
				if(s.GetComponent<GridObject>())
				{
					Store.CurrentStore.furnishingSystem.unregisterGridObject(s.gameObject);
				}
				// Leaving design mode lets staff walk again only if path finding has already
				// started.
				s.enablePathFinding(_IsPathFindingInited);
			}
		}
	}
	#endregion
}
