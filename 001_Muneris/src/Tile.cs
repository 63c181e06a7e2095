using UnityEngine;

/// <summary>
/// Marks a floor tile (category "5"); the store and the furnishing system find tiles by this component.
/// </summary>
public class Tile : MonoBehaviour {
}
