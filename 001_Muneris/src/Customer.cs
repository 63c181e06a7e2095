using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A guest: walks in from the door to the host table, waits there to be hosted by a staff, takes a
/// free chair, waits for a staff to bring a dish to its table, eats, pays (dish, tips) and walks
/// out. Staff hear of both waits through OnCustomerWaitForHost / OnCustomerWaitForProduct, call
/// host() at the host table, and serve by setting tip and putting the dish on table
/// (Store.putProductOnTable); the guest pays the dish and the tip itself. A wait that runs out
/// ends in anger.
/// </summary>
public class Customer : MonoBehaviour {
	
	#region Events
	public static event Action<Customer> OnCustomerPaid;
	public static event Action<Customer> OnCustomerLeftDueToNotEnoughSeats;
	public static event Action<Customer> OnCustomerLeftDueToNotEnoughStaffs;
	public static event Action<Customer> OnCustomerFoundASeat;
	public static event Action<Customer> OnCustomerHostedByStaffs;
	public static event Action<Customer> OnCustomerWaitForHost;
	public static event Action<Customer> OnCustomerWaitForProduct;
	public static event Action<Customer, EmotionType> OnEmotionChanged;
	#endregion
	
	public float maxWaitForHostTime = 30f;
	public float maxWaitForProductTime = 40f;
	public float useProductTime = 30f;
	
	[HideInInspector]
	public VIPData vipData;
	[HideInInspector]
	public CustomerState state = CustomerState.None;
	[HideInInspector]
	public EmotionType emotion = EmotionType.None;
	[HideInInspector]
	public Chair chair;
	[HideInInspector]
	public Table table;
	[HideInInspector]
	public bool isHosted;
	[HideInInspector]
	public int tip;
	
	private Store _store;
	private SimpleWalkAgentComponent _agent;
	private float _useProductTimeScale = 1f;
	private bool _isWalking;
	
	public void init(Store store){
		_store = store;
		_agent = GetComponent<SimpleWalkAgentComponent>();
		if(!_agent){
			_agent = gameObject.AddComponent<SimpleWalkAgentComponent>();
		}
		_agent.m_pathManager = store.pathManager;
		_useProductTimeScale = store.customerUseProductTimeMutliplier;
		StartCoroutine(visit());
	}
	
	public void setVIPData(VIPData vipData){
		this.vipData = vipData;
	}
	
	public void scaleUseProductTime(float scale){
		_useProductTimeScale = scale;
	}
	
	/// <summary>
	/// Called by the staff who receives this guest at the host table.
	/// </summary>
	public void host(){
		if(state == CustomerState.WaitAtReception){
			isHosted = true;
		}
	}
	
	public void destroy(){
		if(_agent){
			_agent.stop();
		}
		releaseChair();
		Destroy(gameObject);
	}
	
	#region Visit
	private IEnumerator visit(){
		state = CustomerState.EnterShop;
		
		#region reception
		state = CustomerState.GoToReception;
		Transform receptionPoint = _store.closestAvailableHostTableEntrancePoint ? _store.closestAvailableHostTableEntrancePoint.transform : transform;
		yield return walkTo(receptionPoint.position);
		
		state = CustomerState.WaitAtReception;
		setEmotion(EmotionType.Wait);
		if(OnCustomerWaitForHost != null){
			OnCustomerWaitForHost(this);
		}
		float waited = 0;
		while(!isHosted && waited < maxWaitForHostTime){
			waited += Time.deltaTime;
			yield return null;
		}
		if(!isHosted){
			if(OnCustomerLeftDueToNotEnoughStaffs != null){
				OnCustomerLeftDueToNotEnoughStaffs(this);
			}
			setEmotion(EmotionType.Angry);
			yield return leave();
			yield break;
		}
		if(OnCustomerHostedByStaffs != null){
			OnCustomerHostedByStaffs(this);
		}
		#endregion
		
		#region seat
		state = CustomerState.AskForChair;
		chair = _store.getRandomAvailableChair();
		if(!chair){
			if(OnCustomerLeftDueToNotEnoughSeats != null){
				OnCustomerLeftDueToNotEnoughSeats(this);
			}
			setEmotion(EmotionType.Angry);
			yield return leave();
			yield break;
		}
		_store.setChairOccupied(chair, true);
		table = chair.belongTo;
		if(OnCustomerFoundASeat != null){
			OnCustomerFoundASeat(this);
		}
		if(TutorSystem.checkNeedTutor(9)){
			TutorSystem.FinishedTutorStep(9);
		}
		
		state = CustomerState.GoToChair;
		if(chair.getAvailableEntrancePoints().Count > 0){
			yield return walkTo(chair.getAvailableEntrancePoints()[0].transform.position);
		}
		transform.position = chair.transform.position;
		transform.eulerAngles = chair.transform.eulerAngles;
		#endregion
		
		#region dish
		state = CustomerState.WaitToUseProduct;
		if(OnCustomerWaitForProduct != null){
			OnCustomerWaitForProduct(this);
		}
		waited = 0;
		while(!(table.objectServed is Product) && waited < maxWaitForProductTime){
			waited += Time.deltaTime;
			yield return null;
		}
		if(!(table.objectServed is Product)){
			setEmotion(EmotionType.Angry);
			yield return leave();
			yield break;
		}
		
		state = CustomerState.UseProduct;
		yield return new WaitForSeconds(useProductTime * _useProductTimeScale);
		// The table's one dish may have gone to the customer on its other chair meanwhile.
		if(table.objectServed is Product){
			pay();
		}
		#endregion
		
		yield return leave();
	}
	
	/// <summary>
	/// The dish's coins plus the staff's tip and a VIP's tips, then the dish's exp (plus a VIP's
	/// exp reward); the dish is cleared afterwards.
	/// </summary>
	private void pay(){
		Product product = table.objectServed as Product;
		int exp = ProductSystem.GetProductGenericData(product.productLifeCycleCategoryIndex, product.productLifeCycleItemIndex).expGained;
		int tips = tip;
		if(vipData != null){
			tips += vipData.productBuyTips;
			exp += vipData.expReward;
		}
		
		_store.earnProductGainFromTable(table, tips);
		_store.StartCoroutine(_store.earnProductExpGainFromTable(table, exp, 0.8f));
		
		if(OnCustomerPaid != null){
			OnCustomerPaid(this);
		}
		if(TutorSystem.checkNeedTutor(10)){
			TutorSystem.FinishedTutorStep(10);
		}
		setEmotion(EmotionType.Happy);
		
		_store.removeProductFromTable(table);
	}
	
	/// <summary>
	/// Frees the chair, walks out through the door and is removed from the store (a VIP's effect
	/// ends with it).
	/// </summary>
	private IEnumerator leave(){
		if(chair){
			state = CustomerState.LeaveChair;
			if(chair.getAvailableEntrancePoints().Count > 0){
				transform.position = chair.getAvailableEntrancePoints()[0].transform.position;
			}
			releaseChair();
		}
		
		state = CustomerState.LeaveShop;
		yield return walkTo(_store.door.enterPoint.position);
		_store.openAndCloseDoor();
		
		state = CustomerState.None;
		if(vipData != null){
			_store.cancelVIPEffect(vipData);
		}
		_store.removeCustomer(this);
	}
	#endregion
	
	private void releaseChair(){
		if(chair && chair.isOccupied){
			_store.setChairOccupied(chair, false);
		}
		chair = null;
	}
	
	private void setEmotion(EmotionType et){
		emotion = et;
		if(OnEmotionChanged != null){
			OnEmotionChanged(this, et);
		}
	}
	
	/// <summary>
	/// Ends when the agent arrives or finds no path (then the guest stays where it is).
	/// </summary>
	private IEnumerator walkTo(Vector3 target){
		_isWalking = true;
		_agent.walkTo(target, arrived => _isWalking = false);
		while(_isWalking){
			yield return null;
		}
	}
}
