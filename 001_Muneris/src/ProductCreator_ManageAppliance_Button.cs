/*
 * On finger release, closes its panel first and then runs the chosen action on
 * ProductSystem.CurrentSelectedProductCreator: instant finish, open the book, recover a voided
 * product or remove the product. Quit only closes the panel.
 */
using UnityEngine;

public class ProductCreator_ManageAppliance_Button : MonoBehaviour {

	public enum ManageType{
		Quit,
		InstantFinishProductCreation,
		OpenProductBook,
		RecoverVoidedProduct,
		RemoveProduct
	}
	
	public ProductCreatorManagePanel belongedPanel;
	public ManageType manageType;
	
	
	void FingerEnd(){
		
		switch(manageType){
		case ManageType.InstantFinishProductCreation:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.instantFinishProductCreation();
			break;
		case ManageType.OpenProductBook:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.openProductBook();
			return;
		case ManageType.RecoverVoidedProduct:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.recoverVoidedProduct();
			break;
		case ManageType.RemoveProduct:
			belongedPanel.enable(false);
			ProductSystem.CurrentSelectedProductCreator.removeProduct();
			return;
		case ManageType.Quit:
			belongedPanel.enable(false);
			return;
		}
		
	}
}
