using UnityEngine;

/// <summary>
/// Which side of forward the direction lies on, seen around up: 1 right, -1 left, 0 straight ahead or behind.
/// </summary>
public static class Vector3Utils {
	public static int AngleDir(Vector3 forward, Vector3 direction, Vector3 up){
		float side = Vector3.Dot(Vector3.Cross(forward, direction), up);
		if(side > 0.0001f) return 1;
		if(side < -0.0001f) return -1;
		return 0;
	}
}
