using UnityEngine;
using System;

/// <summary>
/// A dish on an appliance. cycleIndex counts the advances made: the dish is InProgress before the
/// first, then in productProgresses[cycleIndex-1], and Served once all are done. A Waiting stage
/// ends by itself at completePreparationDateTime; a cooked dish (WaitCompleted or Prepared) left
/// past voidDateTime is Voided until it is recovered or removed.
/// </summary>
public class ProductLifeCycle : MonoBehaviour {
	
	public delegate void StateDelegate(ProductLifeCycleState plcs);
	public event StateDelegate OnCycleStateChanged;
	
	public ProductLifeCycleState[] productProgresses = new ProductLifeCycleState[]{
		ProductLifeCycleState.Waiting, ProductLifeCycleState.WaitCompleted, ProductLifeCycleState.Prepared};
	
	[HideInInspector]
	public int cycleIndex;
	[HideInInspector]
	public ProductLifeCycleState state;
	[HideInInspector]
	public DateTime completePreparationDateTime;
	[HideInInspector]
	public DateTime voidDateTime;
	
	bool _isStarted;
	
	/// <summary>
	/// Public because ProductCreator calls it right after instantiation; the engine's own call
	/// afterwards changes nothing. A new dish gets its void time counted from now.
	/// </summary>
	public void Start(){
		if(_isStarted)
			return;
		_isStarted = true;
		
		if(completePreparationDateTime == default(DateTime)){
			completePreparationDateTime = TimeManager.GetCurrentDateTime();
			voidDateTime = TimeManager.GetTargetDateTime(getGenericData().voidTime);
		}
		updateStateFromCycleIndex();
	}
	
	void Update(){
		if(!_isStarted)
			return;
		
		if(state == ProductLifeCycleState.Waiting){
			if(TimeManager.GetRemainingTime(completePreparationDateTime) <= 0)
				advanceCycle();
		}else if(isVoidable(state) && TimeManager.GetRemainingTime(voidDateTime) <= 0){
			setState(ProductLifeCycleState.Voided);
		}
	}
	
	public void advanceCycle(){
		changeCycleIndex(cycleIndex + 1);
	}
	
	/// <summary>
	/// Entering a Waiting stage starts the preparation timer (the void time counts from its end);
	/// leaving Waiting early ends the timer now; leaving Voided starts a fresh void time.
	/// </summary>
	public void changeCycleIndex(int index){
		ProductLifeCycleState newState = getStateAt(index);
		
		if(newState == ProductLifeCycleState.Waiting){
			completePreparationDateTime = TimeManager.GetTargetDateTime(getGenericData().preparationTime);
			voidDateTime = completePreparationDateTime.AddSeconds(getGenericData().voidTime);
		}else if(state == ProductLifeCycleState.Waiting && TimeManager.GetRemainingTime(completePreparationDateTime) > 0){
			completePreparationDateTime = TimeManager.GetCurrentDateTime();
			voidDateTime = TimeManager.GetTargetDateTime(getGenericData().voidTime);
		}else if(state == ProductLifeCycleState.Voided){
			voidDateTime = TimeManager.GetTargetDateTime(getGenericData().voidTime);
		}
		
		cycleIndex = index;
		setState(newState);
		
		GameController.SaveProductLifeCycles();
	}
	
	/// <summary>
	/// Sets the state from the saved index and times without raising OnCycleStateChanged.
	/// </summary>
	public void updateStateFromCycleIndex(){
		state = getStateAt(cycleIndex);
		if(isVoidable(state) && TimeManager.GetRemainingTime(voidDateTime) <= 0)
			state = ProductLifeCycleState.Voided;
	}
	
	/// <summary>
	/// The stages the player taps through (all but Waiting), counting the first InProgress one.
	/// </summary>
	public int getNumInteractiveProgress(){
		int n = 1;
		foreach(ProductLifeCycleState s in productProgresses)
			if(s != ProductLifeCycleState.Waiting)
				n++;
		return n;
	}
	
	public ItemData getItemData(){
		return GetComponent<ItemData>();
	}
	
	ProductGenericData getGenericData(){
		ItemData iData = getItemData();
		return ProductSystem.GetProductGenericData(iData.categoryIndex, iData.itemIndex);
	}
	
	ProductLifeCycleState getStateAt(int index){
		if(index <= 0)
			return ProductLifeCycleState.InProgress;
		if(index > productProgresses.Length)
			return ProductLifeCycleState.Served;
		return productProgresses[index-1];
	}
	
	static bool isVoidable(ProductLifeCycleState s){
		return s == ProductLifeCycleState.WaitCompleted || s == ProductLifeCycleState.Prepared;
	}
	
	void setState(ProductLifeCycleState s){
		if(state == s)
			return;
		state = s;
		if(OnCycleStateChanged != null)
			OnCycleStateChanged(state);
	}
}
