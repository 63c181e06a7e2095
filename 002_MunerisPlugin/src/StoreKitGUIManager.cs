/*
 * An empty MonoBehaviour with no members, usable only as an attachable component.
 */
using UnityEngine;

public class StoreKitGUIManager : MonoBehaviour
{	        
}
