/*
 * A lighter selectable item with a single text note. 0.15 s after selection it shows the note, if
 * its prefab loaded, and a display icon; deselection removes both. Texts are cached in an array
 * sized from the prefab, so they carry over into each newly created note.
 */
using System.Collections;
using UnityEngine;

public class SimpleSelectableItem : SelectableItem{
	
	public Transform		pt_normalNote;
	[HideInInspector]
	public NormalNote		p_normalNote;
	public string			path_normalNote = "prefabs/notes/normalNote";
	
	public Renderer			renderer;
	
	[HideInInspector]
	public NormalNote		normalNote;
	
	private string[]		_texts;
	
	private GameObject		genDisplayIcon;
	
	void Awake () {
		
		p_normalNote 		= (NormalNote)Resources.Load( path_normalNote, typeof(NormalNote) );
		
	}
	
	void Start () {
		
		base.Start();
		
		// Without a loaded prefab, _texts stays null and setText ignores writes.
		if( _texts == null && p_normalNote )
			_texts 					= new string[ p_normalNote.tm_texts.Length ];
		
	}
	
		
	protected override void OnSelected () {
		
		StartCoroutine("waitToShowSelectedEffect");
		
	}
				
	private IEnumerator waitToShowSelectedEffect () {
		
		yield return new WaitForSeconds(0.15f);
		
		if( isSelected ) {
			
			// normalNote is only created here and only when the prefab exists, which also
			// guarantees that _texts was allocated for the copy loop.
			if( p_normalNote && normalNote == null ) {
				
				normalNote					= Instantiate( p_normalNote ) as NormalNote;
				
				normalNote.transform.parent = transform;	
				
				normalNote.transform.position	= pt_normalNote.position;
				
				for( int a=0,l=_texts.Length; a<l; a++ )
					normalNote.setText( a, _texts[a] );
				
			}

			if(p_normalNote) normalNote.enable(true);
			
			createDisplayIcon();
		}
						
	}
	
    protected override void OnDeselected () {
		
		if( normalNote != null )
			Destroy( normalNote.gameObject );
		
		useDeselectedShader();
		
    }
	
	
	public void createDisplayIcon () {
				
		if( !gameObject.active )
			return;
		
		if( genDisplayIcon != null )
			return;
			
		genDisplayIcon								= (GameObject)Instantiate( SelectionSystem.getDisplayIcon() );
		genDisplayIcon.transform.parent 			= gameObject.transform;
		genDisplayIcon.transform.localPosition 		= Vector3.zero;
		// After parenting at the item's origin, the world Y is forced to 0 while X and Z follow
		// the item.
		genDisplayIcon.transform.position			= new Vector3( genDisplayIcon.transform.position.x, 0, genDisplayIcon.transform.position.z);
		
	}
	
		
	/// <summary>
	/// Only removes the display icon; no shader is changed here.
	/// </summary>
	public void useDeselectedShader () {
		
		destroyDisplayIcon();
		
	}
	
	
	private void destroyDisplayIcon () {
		
		if( genDisplayIcon != null ) 
			Destroy( genDisplayIcon );
		
	}
	
	
	public void stopShowSelectedEffect () {
	
		StopCoroutine("waitToShowSelectedEffect");
		
		destroyDisplayIcon();
		
    }
	
	public void setText ( int index, string s ) {
		
		if( _texts == null && p_normalNote )
			_texts 			= new string[ p_normalNote.tm_texts.Length ];
		
		if( _texts != null )
			_texts[index]		= s;
		
		if( normalNote )
			for( int a=0,l=_texts.Length; a<l; a++ )
				normalNote.setText( a, _texts[a] );
			
	}
}
