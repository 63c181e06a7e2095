/// <summary>
/// Kinds of ambient moving objects in the environment: people or cars.
/// </summary>
public enum EnvMovingObjType{
	People,
	Car
}
