using UnityEngine;

/// <summary>
/// Note fixed on a store item (e.g. the jukebox). It shows only while enabled and while
/// MasterEnabled is on; GameController turns MasterEnabled off in design mode.
/// </summary>
public class ItemNote : MonoBehaviour
{
	public static bool MasterEnabled = true;

	private bool _isEnabled = true;
	private bool _isShown = true;

	public void enable(bool b)
	{
		_isEnabled = b;
		refresh();
	}

	void LateUpdate()
	{
		refresh();
	}

	private void refresh()
	{
		bool show = MasterEnabled && _isEnabled;
		if (show == _isShown)
			return;
		_isShown = show;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = show;
	}
}
