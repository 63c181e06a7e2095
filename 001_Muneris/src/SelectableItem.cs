/*
 * Base class for touchable items: it moves the object to layer 27 on Start. In setSelected it
 * records the state, reports it to SelectionSystem, calls the OnSelected/OnDeselected hooks for
 * subclasses, then raises OnSetSelected.
 */
using UnityEngine;

public class SelectableItem : MonoBehaviour {

	[HideInInspector]
	public GameObject		belongTo;
	
	[HideInInspector]
	public bool				isSelected;
	
	public event BoolDelegate OnSetSelected;
	public delegate void BoolDelegate ( bool selected );
	
	protected Color			originalColor;

	public void Start () {
		
		changeToSelectableLayer();
		
    }
		
	public void changeToSelectableLayer () {
		
		gameObject.layer 	= 27;
		
	}
	
	public void setBelongTo ( GameObject go ) {
		belongTo			= go;
	}
	
	private void FingerBegin () {
		
		setSelected(true);
		
	}
	
	public void setSelected ( bool b ) {
		
		if( !SelectionSystem.MasterEnabled )
			return;
			
		// isSelected is set before SetSelectedItem runs, which lets that call skip deselecting an
		// item that is already clearing itself.
		isSelected				= b;	
		
		if( isSelected ) {
			
			SelectionSystem.SetSelectedItem( this );
			OnSelected();
			
		} else {
			
			SelectionSystem.SetSelectedItem( null );			
			OnDeselected();
			
		}
		
		if( OnSetSelected != null )
			OnSetSelected(isSelected);
		
	}
	
	
	protected virtual void OnSelected () { }
	
    protected virtual void OnDeselected () { }
	
}
