/// <summary>
/// Preset data of the world shared across scenes. Nothing in the code keeps a preset here, so
/// ResetGameData's Reset has nothing to clear.
/// </summary>
public static class WorldPresetData {
	public static void Reset(){
	}
}
