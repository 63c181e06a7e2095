using UnityEngine;
using System.Collections;

/// <summary>
/// A hired staff standing in the store. While awake and on duty it takes jobs from
/// StaffServiceManager: greeting customers at the host table and carrying dishes from the counters
/// to their tables. Its level sets its walking speed and the tips it earns.
/// </summary>
public class Staff : MonoBehaviour
{
	public string staffID;
	public StaffData staffData;
	public StaffSaveData staffSaveData;

	public GameObject sleepingIcon;
	public Transform carryPoint;
	public float baseWalkSpeed = 2f;
	public float hostingTime = 1.5f;

	[HideInInspector]
	public float speed = 1f;
	[HideInInspector]
	public float tipsChance;
	[HideInInspector]
	public float tipsQuantityRatio;
	[HideInInspector]
	public bool isSleeping;
	[HideInInspector]
	public StaffServiceManager.ServiceTask currentTask;

	private SimpleWalkAgentComponent _agent;
	private bool _canWalk;
	private bool _isWalking;
	private bool _isWalkingStraight;
	private Vector3 _walkTarget;
	private Product _carriedProduct;

	/// <summary>
	/// Ability value for level lv, spread evenly from minAbility (level 0) to maxAbility (maxLv).
	/// </summary>
	public static float GetAbility(int lv, StaffAbilityLimitData limit)
	{
		return limit.minAbility + (limit.maxAbility - limit.minAbility) * Mathf.Clamp01((float)lv / limit.maxLv);
	}

	public void init(StaffData sd, StaffSaveData ssd)
	{
		staffID = sd.staffID;
		staffData = sd;
		staffSaveData = ssd;

		_agent = GetComponent<SimpleWalkAgentComponent>();
		if(_agent && !_agent.m_pathManager)
		{
			_agent.m_pathManager = GameController.PathManager;
		}

		updateAbilities();
	}

	public void updateAbilities()
	{
		StaffLvData lv = staffData.staffLvData[staffSaveData.currentLv];
		speed = GetAbility(lv.speed, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.Speed]);
		tipsChance = GetAbility(lv.bonusTips, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsChance]);
		tipsQuantityRatio = GetAbility(lv.bonusTips, StaffManager.StaffAbilityLimitDatas[StaffAbilityType.TipsQuantityRatio]);

		if(_agent)
		{
			_agent.m_maxSpeed = baseWalkSpeed * speed;
		}
	}

	/// <summary>
	/// Tips for a dish worth coinsEarned: with chance tipsChance, tipsQuantityRatio of its price (at
	/// least 1 coin), else nothing.
	/// </summary>
	public int GetTips(int coinsEarned)
	{
		if(Random.value < tipsChance)
		{
			return Mathf.Max(1, Mathf.RoundToInt(coinsEarned * tipsQuantityRatio));
		}
		return 0;
	}

	public bool isIdle()
	{
		return _canWalk && !isSleeping && currentTask == null;
	}

	public void sleep(bool b)
	{
		isSleeping = b;
		if(b)
		{
			releaseTask();
			stopWalking();
		}
		if(sleepingIcon)
		{
			sleepingIcon.SetActiveRecursively(b);
		}
	}

	public void enablePathFinding(bool b)
	{
		_canWalk = b;
		if(!b)
		{
			releaseTask();
			stopWalking();
		}
	}

	#region tasks
	public void assignTask(StaffServiceManager.ServiceTask task)
	{
		currentTask = task;
		StartCoroutine("performTask");
	}

	/// <summary>
	/// Drops the job for good (its customer left or the store is being rearranged).
	/// </summary>
	public void cancelTask()
	{
		endTask(false);
	}

	/// <summary>
	/// Gives the job back to the queue so another staff can take it (this one fell asleep or went off duty).
	/// </summary>
	public void releaseTask()
	{
		endTask(true);
	}

	private void endTask(bool requeue)
	{
		if(currentTask == null)
		{
			return;
		}
		StopCoroutine("performTask");
		stopWalking();
		finishTask(requeue);
	}

	private void finishTask(bool requeue)
	{
		if(_carriedProduct)
		{
			Destroy(_carriedProduct.gameObject);
			_carriedProduct = null;
		}
		StaffServiceManager.ServiceTask t = currentTask;
		currentTask = null;
		StaffServiceManager.OnTaskEnded(t, requeue);
	}

	/// <summary>
	/// Host: walk to the host table and receive the customer. Serve: fetch one dish from the nearest
	/// stocked counter, carry it to the customer's table, and leave the tip the customer will pay.
	/// </summary>
	private IEnumerator performTask()
	{
		StaffServiceManager.ServiceTask t = currentTask;
		Store store = Store.CurrentStore;

		if(t.type == StaffServiceManager.TaskType.Host)
		{
			beginWalk(approachPoint(store.activeHostTable ? store.activeHostTable.transform : t.customer.transform));
			while(_isWalking)
			{
				yield return null;
			}
			yield return new WaitForSeconds(hostingTime / speed);

			finishTask(false);
			if(t.isStillWanted())
			{
				t.customer.host();
			}
			yield break;
		}

		ProductCounter pc = getNearestStockedCounter();
		if(pc == null)
		{
			finishTask(true);
			yield break;
		}

		beginWalk(approachPoint(pc.transform));
		while(_isWalking)
		{
			yield return null;
		}

		// Another staff may have taken the last dish meanwhile, or the customer may have left.
		if(!t.isStillWanted() || !pc || !pc.productPool || pc.productPool.quantity <= 0)
		{
			finishTask(true);
			yield break;
		}

		Product dish = store.consumeProduct(pc, 1);
		_carriedProduct = (Instantiate(dish.gameObject) as GameObject).GetComponent<Product>();
		_carriedProduct.init(dish.productLifeCycleCategoryIndex, dish.productLifeCycleItemIndex);
		_carriedProduct.transform.parent = carryPoint ? carryPoint : transform;
		_carriedProduct.transform.localPosition = carryPoint ? Vector3.zero : new Vector3(0, 1, 0);

		beginWalk(approachPoint(t.customer.table.transform));
		while(_isWalking)
		{
			yield return null;
		}

		if(!t.isStillWanted())
		{
			finishTask(false);
			yield break;
		}

		Product served = _carriedProduct;
		_carriedProduct = null;
		t.customer.tip = GetTips(ProductSystem.GetProductGenericData(served.productLifeCycleCategoryIndex, served.productLifeCycleItemIndex).coinsEarnedPerDish);
		store.putProductOnTable(t.customer.table, served);
		finishTask(false);
	}

	private ProductCounter getNearestStockedCounter()
	{
		ProductCounter nearest = null;
		float shortest = Mathf.Infinity;
		foreach(ProductCounter pc in Store.CurrentStore.nonEmptyProductCounters)
		{
			float d = Vector3.SqrMagnitude(pc.transform.position - transform.position);
			if(pc.productPool && pc.productPool.quantity > 0 && d < shortest)
			{
				shortest = d;
				nearest = pc;
			}
		}
		return nearest;
	}
	#endregion

	#region walking
	/// <summary>
	/// The free floor cell next to target that is closest to this staff; target itself when it has none.
	/// </summary>
	private Vector3 approachPoint(Transform target)
	{
		int row = 0;
		int col = 0;
		FurnishingSystem.GetRowColFromItem(target.gameObject, ref row, ref col);

		Vector3 best = target.position;
		float shortest = Mathf.Infinity;
		foreach(GridSystemSpace.Grid g in Store.CurrentStore.furnishingSystem.gridSystems[0].getAvailableSurroundingGrids(row, col, false))
		{
			Vector3 p = new Vector3(g.col * Store.GridSize, 0, g.row * Store.GridSize);
			float d = Vector3.SqrMagnitude(p - transform.position);
			if(d < shortest)
			{
				shortest = d;
				best = p;
			}
		}
		return best;
	}

	/// <summary>
	/// Walks along a planned path; when the planner finds none the staff walks straight there.
	/// </summary>
	private void beginWalk(Vector3 target)
	{
		_isWalking = true;
		_isWalkingStraight = false;
		_walkTarget = target;

		if(_agent && _agent.m_pathManager)
		{
			_agent.walkTo(target, onWalkEnded);
		}
		else
		{
			_isWalkingStraight = true;
		}
	}

	private void onWalkEnded(bool arrived)
	{
		if(arrived)
		{
			_isWalking = false;
		}
		else
		{
			_isWalkingStraight = true;
		}
	}

	public void stopWalking()
	{
		_isWalking = false;
		_isWalkingStraight = false;
		if(_agent)
		{
			_agent.stop();
		}
	}

	void Update()
	{
		if(_isWalkingStraight)
		{
			transform.position = Vector3.MoveTowards(transform.position, _walkTarget, baseWalkSpeed * speed * Time.deltaTime);
			if(Vector3.SqrMagnitude(transform.position - _walkTarget) < 0.0001f)
			{
				_isWalkingStraight = false;
				_isWalking = false;
			}
		}
	}
	#endregion
}
