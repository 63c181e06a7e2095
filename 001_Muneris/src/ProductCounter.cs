using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serving counter that holds at most one product pool and shows its name and remaining portions on
/// the note.
/// </summary>
public class ProductCounter : ActionFacility {
	
	/// <summary>
	/// Raised after every quantity change with the clamped value, including the final zero before
	/// the pool is destroyed.
	/// </summary>
	public delegate void ProductCounterIntDelegate(ProductCounter pc, int amount);
	public static event ProductCounterIntDelegate OnQuantityChanged;
	
	public static Dictionary<ProductCounterManageType, ProductCounterManagePanel> ManagePanelMaps = new Dictionary<ProductCounterManageType, ProductCounterManagePanel>();
	
	public ProductPool productPool;
	public AttachPoint attachPoint;
	
	GameObject _p_refillEffect;
	
	
	void Start(){
		base.Start();
		actionSelectableItem.OnSetSelected += onSetSelected;
		actionSelectableItem.OnActionWillTake += onActionWillTake;
		
		
		_p_refillEffect = Resources.Load("prefabs/visual/particle_refill_counter") as GameObject;
	}
	
	//A static method, so each instance of product counter shares the same panel instance
	public static void SetManagePanel(ProductCounterManageType pcmt, ProductCounterManagePanel pcmp){
		ManagePanelMaps[pcmt] = pcmp;
	}
	
	
	/// <summary>
	/// Only the host player with a pool on this counter gets the manage panel; a counter with no
	/// pool never opens it.
	/// </summary>
	void onActionWillTake(){
		//has the poroduct pool on it
		if(GameData.IsHostPlayer&&productPool!=null){
			ManagePanelMaps[ProductCounterManageType.ProductPoolManagement].enable(true);
		}
	}
	
	
	/// <summary>
	/// Selecting a counter records it as the current one, so the manage panel's clear button acts
	/// on whichever counter was tapped last.
	/// </summary>
	void onSetSelected(bool b){
		if(b==true){
			ProductSystem.CurrentSelectedProductCounter = this;
			//show Product number and name
			if(productPool!=null){
				showProductOnNote();
			}else{
				showNameOnNote();//etc. fish board
			}
		}

	}
	
	/// <summary>
	/// Only the selection listener is removed here, when the counter goes, so a counter disabled and
	/// enabled again still answers selection; the action-will-take listener added in Start stays attached.
	/// </summary>
	void OnDestroy(){
		actionSelectableItem.OnSetSelected -= onSetSelected;
	}
	
	void showProductOnNote(){
		actionSelectableItem.setNormalNoteShowable(true);
		
		actionSelectableItem.setText(0,productPool.product.productData.name);//name
		actionSelectableItem.setText(1,productPool.quantity+" left");
		
		if(GameData.IsHostPlayer==true){
			actionSelectableItem.setActionNoteShowable(true);
			actionSelectableItem.setText_actionNote(0, "Tap Again to\n MANAGE");
		}
		
	}
	
	void showNameOnNote(){//etc. fish board
		actionSelectableItem.setNormalNoteShowable(true);
		
		actionSelectableItem.setText(0,facilityData.name);//name
		actionSelectableItem.setText(1,string.Empty);
		
		
		
		actionSelectableItem.setActionNoteShowable(false);//etc. fish board
		
		
	}
	
	#region ProductSystem Intefaces =============================================
	
	/// <summary>
	/// Spawns the pool prefab mapped to the finished dish, parents it to the attach point, fills it
	/// with one preparation's plate count and plays the refill effect.
	/// </summary>
	public void assignProductPool(ProductLifeCycle plc){
		ProductLifeCycleToPoolMapData plD = ProductSystem.GetProductLifeCycleToPoolMapData(plc.getItemData().categoryIndex, plc.getItemData().itemIndex);
		GameObject ppPGO = GameController.Instantiate(plD.poolCategoryIndex, plD.poolItemIndex);
		
		productPool = ppPGO.GetComponent<ProductPool>();
		productPool.init(plc.getItemData().categoryIndex, plc.getItemData().itemIndex);
		
		productPool.transform.parent = attachPoint.transform;
		productPool.transform.localPosition = Vector3.zero;
		productPool.transform.localEulerAngles = Vector3.zero;
		
		setProductPoolQuantity(ProductSystem.GetProductGenericData(plc.getItemData().categoryIndex, plc.getItemData().itemIndex).numPlatesPerPreparation);
		
		showRefillEffect();
		
	}
	
	//Caution: turn the following to private will break the ACM system
	public void setProductPoolQuantity(int amount){//Do NOT call this function from outside! (make it public as it is invoked by ACM system
		// Negative amounts clamp to zero, so reducing by more than remains empties the counter
		// rather than going below zero.
		if(productPool){
			productPool.quantity = amount;
			//block out the negative value of quantity
			if(productPool.quantity<0)
					productPool.quantity = 0;
			
			//Event delegate
			if(OnQuantityChanged!=null)
				OnQuantityChanged(this, productPool.quantity);
			
			//Destory the productPool if quantity == 0
			if(productPool.quantity==0){
				// Destroy only takes effect at the end of the frame, so productPool still tests
				// non-null just below and the product note is shown with "0 left" on this call.
				Destroy(productPool.gameObject);
			}
			
			if(productPool!=null){
				showProductOnNote();
			}else{
				showNameOnNote();//etc. fish board
			}
			
			
		}
		
		
	}
	
	/// <summary>
	/// No-op when the counter has no pool.
	/// </summary>
	public void reduceProductPoolQuantity(int amount){
		if(productPool){
			setProductPoolQuantity(productPool.quantity - amount);
		}
	}
	
	
	/// <summary>
	/// The name note is set explicitly because the destroyed pool still counts as present on this
	/// frame.
	/// </summary>
	public void clearProductPool(){
		setProductPoolQuantity(0);
		
		showNameOnNote();
	}
	
	
	/// <summary>
	/// Spawns a world-space effect at the attach point; it is not parented to the counter.
	/// </summary>
	public void showRefillEffect(){
		Instantiate(_p_refillEffect, attachPoint.transform.position, Quaternion.identity);
	}
	
	#endregion
	
}
