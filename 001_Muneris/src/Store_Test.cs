using UnityEngine;

/// <summary>
/// A test component from another version of the store. The program only switches it off when the
/// game data is reset; nothing in this version enables it.
/// </summary>
public class Store_Test : MonoBehaviour {
	private static Store_Test _Instance;

	void Awake() {
		_Instance = this;
	}

	public static void Enable(bool b) {
		if (_Instance)
			_Instance.enabled = b;
	}
}
