using UnityEngine;

/// <summary>
/// Marks a wall piece (category "4"); the store and the furnishing system find walls by this component.
/// </summary>
public class Wall : MonoBehaviour {
}
