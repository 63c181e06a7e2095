/*
 * An empty marker component. ProductBookController finds page dots by this component to remove
 * them.
 */
using UnityEngine;

public class DisplayPageIcon : MonoBehaviour {
	
}
