/*
 * Adds delayed feedback to a selectable item: 0.15 s after selection it shows up to two text
 * notes, built from prefabs loaded in Awake, plus a display icon, and all of them are removed on
 * deselection. Texts live in arrays sized from each prefab's text count, so they outlast a
 * destroyed note and fill each new one. Selecting the item again while it is still selected raises
 * OnActionWillTake, unless the static MasterLockAction is set.
 */
using System.Collections;
using UnityEngine;

public class ActionSelectableItem : SelectableItem{
	
	public Transform			pt_normalNote;
	private NormalNote			_p_normalNote;
	public string				path_normalNote = "prefabs/notes/normalNote";
	
	public Transform			pt_actionNote;
	private NormalNote			_p_actionNote;
	public string				path_actionNote = "prefabs/notes/actionNote";
	
	public Renderer				renderer;

	public static bool MasterLockAction	= false;
	
	public bool canShowNormalNote;
	public bool canShowActionNote;
	
	[HideInInspector]
	public NormalNote			normalNote;
	[HideInInspector]
	public NormalNote			actionNote;

	private string[]			_texts;
	private string[]			_texts_actionNote;
	
	private bool				_isPreviouslySelected;
	
	private GameObject			genDisplayIcon;
	
	public event EmptyDelegate OnActionWillTake;
	public delegate void EmptyDelegate();
  
	void Awake () {
		
		_p_normalNote 	= (NormalNote)Resources.Load( path_normalNote, typeof(NormalNote) );
		_p_actionNote 	= (NormalNote)Resources.Load( path_actionNote, typeof(NormalNote) );
		
	}
	
	void Start () {
		
		// Start here hides the base method, so it is called explicitly to keep the layer change
		// made in SelectableItem.
		base.Start();
		
		// setText may already have allocated the array before Start, and recreating it here would
		// drop those texts.
		if( _texts == null )
			_texts 					= new string[ _p_normalNote.tm_texts.Length ];
		
		if( _texts_actionNote == null )
			_texts_actionNote		= new string[ _p_actionNote.tm_texts.Length ];
		
	}
	
	
	protected override void OnSelected () {
		
		StartCoroutine("waitToShowSelectedEffect");
		
	}
				
	private IEnumerator waitToShowSelectedEffect () {
		
		// Checking isSelected again after the 0.15 s wait means a quick deselection shows nothing,
		// since OnDeselected has already run.
		yield return new WaitForSeconds(0.15f);
		
		if( isSelected ) {
			
			showActionNote(true);
			showNormalNote(true);	
			
			
			// The old value is read before the flag is set. The first selection only shows the
			// notes, while selecting the same item again, which reaches here without OnDeselected
			// clearing the flag, fires the action.
			var isPreviouslySelected	= _isPreviouslySelected;
		
			_isPreviouslySelected		= true;

			// handle select action
			if( isPreviouslySelected && !MasterLockAction && OnActionWillTake != null ) {
			
				OnActionWillTake();
			
			}
			
			createDisplayIcon();
		}
						
	}
	
	
	public void createDisplayIcon () {
				
		// Inactive objects are skipped and an existing icon is kept, so repeated selections create
		// at most one copy. The prefab comes from SelectionSystem, whose Awake must have run.
		if( !gameObject.active )
			return;
		
		if( genDisplayIcon != null )
			return;
			
		genDisplayIcon								= (GameObject)Instantiate( SelectionSystem.getDisplayIcon() );
		genDisplayIcon.transform.parent 			= gameObject.transform;
		genDisplayIcon.transform.localPosition 		= Vector3.zero;
		
	}
	
    protected override void OnDeselected () {
		
		if( normalNote != null )
			Destroy( normalNote.gameObject );
		
		if( actionNote != null )
			Destroy( actionNote.gameObject );
		
		destroyDisplayIcon();
		
		_isPreviouslySelected		= false;
		
    }
	
	
	private void destroyDisplayIcon () {
		
		if( genDisplayIcon != null )
			Destroy( genDisplayIcon );
		
	}
	
	
	public void stopShowSelectedEffect () {
	
		StopCoroutine("waitToShowSelectedEffect");
		
		destroyDisplayIcon();
		
    }
	
	/// <summary>
	/// The index must be within the prefab's text count or the array write throws. All cached texts
	/// are then pushed to a live note so it stays in sync.
	/// </summary>
	public void setText ( int index, string s ) {
		
		if( _texts == null )
			_texts 			= new string[ _p_normalNote.tm_texts.Length ];
		
		_texts[index]		= s;
		
		if( normalNote )
			for( int a=0,l=_texts.Length; a<l; a++ )
				normalNote.setText( a, _texts[a] );
		
	}
	
	public void setText_actionNote ( int index, string s ) {
		
		if( _texts_actionNote == null )
			_texts_actionNote	= new string[ _p_actionNote.tm_texts.Length ];
		
		_texts_actionNote[index] = s;
		
		if( actionNote )
			for( int a=0,l=_texts_actionNote.Length; a<l; a++ )
				actionNote.setText( a, _texts_actionNote[a] );
		
	}
	
	public void setActionNoteShowable ( bool b ) {
		
		canShowActionNote		= b;
		
		if( !b )
			showActionNote(false);
		
	}
	
	
	public void setNormalNoteShowable ( bool b ) {
	
		canShowNormalNote		= b;
		
		if( !b )
			showNormalNote(false);
		
	}
	
	/// <summary>
	/// With the flag off, true does nothing and leaves any existing note in place, while false
	/// always destroys it. Once the destroy has taken effect, Unity's == reports the field as null,
	/// so the next show builds a fresh note.
	/// </summary>
	public void showActionNote ( bool b ) {
	
		if( canShowActionNote && b ) {
			
			if( actionNote == null ) {
				
				actionNote					= Instantiate( _p_actionNote ) as NormalNote;
				
				actionNote.transform.parent = transform;		
				actionNote.transform.position	= pt_actionNote.position;
				
				for( int a=0,l=_texts_actionNote.Length; a<l; a++ )
					actionNote.setText( a, _texts_actionNote[a] );
				
			}
			
			actionNote.enable(true);
			
		}
		
		if( !b && actionNote )
			Destroy( actionNote.gameObject );
		
	}
	
	public void showNormalNote ( bool b ) {
	
		if( canShowNormalNote && b ) {
			
			if( normalNote == null ) {
				
				normalNote					= Instantiate( _p_normalNote ) as NormalNote;
				
				normalNote.transform.parent = transform;		
				normalNote.transform.position	= pt_normalNote.position;
				
				for( int a=0,l=_texts.Length; a<l; a++ )
					normalNote.setText( a, _texts[a] );
				
			}
			
			normalNote.enable(true);
			
		}
		
		if( !b && normalNote )
			Destroy( normalNote.gameObject );
		
	}
}
