using UnityEngine;

/// <summary>
/// Marks a wall prop (category "2"); the store moves these along when the area expands.
/// </summary>
public class WallDecoration : MonoBehaviour {
}
