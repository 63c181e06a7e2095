/*
 * Keeps the current selection in static state and deselects the previous item when another is
 * chosen. It cancels the selection when the first touch moves too far from where it was at
 * selection time. Awake copies the inspector shaders into statics and registers this instance as
 * the display icon holder, so a scene instance must wake before items use them.
 */
using UnityEngine;

public class SelectionSystem : MonoBehaviour{

	public static SelectableItem			SelectedItem;
	
	public static event EmptyDelegate		OnSetSelected;
	public static event EmptyDelegate		OnDraggingSelectedItem;
	
	private static Vector2					_lastSelectItemTouchPos;
	
	public static bool 						MasterEnabled			= true;
	public static bool 						DragToCancelSelection	= true;
	
	public static Shader					OnSelectedShader;
	public static Color						OnSelectedShaderColor;
	public static Shader					OnDeselectedShader;
	
	public Shader							onSelectedShader;
	public Shader							onDeelectedShader;
	public Color							onSelectedShaderColor;
	
	private float							_dragManitude = 0;
	
	public delegate void EmptyDelegate ( SelectableItem item );
	
	public GameObject						displayIcon;
	
	void Awake () {
		
		OnSelectedShader		= 	onSelectedShader;
		OnDeselectedShader		= 	onDeelectedShader;
		OnSelectedShaderColor	= 	onSelectedShaderColor;
		
		if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			
			if( iPhoneSettings.generation == iPhoneGeneration.iPhone4 || iPhoneSettings.generation == iPhoneGeneration.iPodTouch4Gen ) {
				
				_dragManitude				=	480f;
				
			} else {
				
				_dragManitude				= 	120f;
				
			}
			
		} else {
			
			// This is integer division: a 960-pixel-wide screen gives 960/480*120 = 240, an
			// 800-pixel one gives 120, and widths under 480 give 0, so any movement counts as a
			// drag.
			_dragManitude					= 	Screen.width / 480 * 120;
			
		}
		
		_Instance							=	this;
		
	}
	
	private static SelectionSystem _Instance;
	
	public static void SetSelectedItem ( SelectableItem item ) {
		
		if( !MasterEnabled )
			return;
		
		// Deselecting the old item re-enters this method with null. By then its isSelected is
		// false, so the recursion stops, and listeners see OnSetSelected(null) before the new
		// item.
		if( SelectedItem != null && SelectedItem != item && SelectedItem.isSelected )
			SelectedItem.setSelected( false );
			
		SelectedItem							= item;
		
		if( SelectedItem != null && Input.touches.Length > 0 )
			_lastSelectItemTouchPos				= Input.touches[0].position;
		
		if( OnSetSelected != null )
			OnSetSelected(SelectedItem);
		
	}
	
	void LateUpdate () {
	
		if( !MasterEnabled )
			return;
		
		if( SelectedItem != null && Input.touches.Length > 0 ) {
			
			// The threshold is compared with the squared distance, so a value of 120 means about
			// 11 pixels of movement.
			if( ( _lastSelectItemTouchPos - Input.touches[0].position).sqrMagnitude > _dragManitude ) {
				
				SelectableItem draggedItem		= SelectedItem;
				
				if( DragToCancelSelection )
					SetSelectedItem(null);
				
				// The listeners get the dragged item even when the selection was just cleared.
				if( OnDraggingSelectedItem != null )
					OnDraggingSelectedItem(draggedItem);
				
			}
			
		}
		
    }
	
	public static GameObject getDisplayIcon () {
		
		return _Instance.displayIcon;
		
	}
}
