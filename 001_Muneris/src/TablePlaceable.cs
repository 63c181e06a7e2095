using UnityEngine;

/// <summary>
/// Something a table can hold (a served dish).
/// </summary>
public interface TablePlaceable{
	Transform getTransform();
	void destroy();
}
