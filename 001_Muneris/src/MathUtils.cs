/// <summary>
/// Float comparison within a tolerance.
/// </summary>
public static class MathUtils {
	public static bool Equals(float a, float b, float epsilon){
		return System.Math.Abs(a - b) <= epsilon;
	}
}
