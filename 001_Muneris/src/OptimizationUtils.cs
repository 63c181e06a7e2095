/// <summary>
/// Frees memory after heavy dialogs once the game uses more than the given number of megabytes.
/// </summary>
public static class OptimizationUtils {
	public static void UnloadResourceAssets(float thresholdMB){
		if(System.GC.GetTotalMemory(false) / (1024f * 1024f) > thresholdMB){
			System.GC.Collect();
		}
	}
}
