using UnityEngine;

/// <summary>
/// Every scene change of the game goes through here.
/// </summary>
public static class LoadScene {
	public static void LoadLevel(string levelName){
		Application.LoadLevel(levelName);
	}
}
