using System.IO;
using UnityEngine;

/// <summary>
/// Where the saves live: SaveFolder when set, else the app's persistent data folder. The path
/// ends with a separator so file names can be appended.
/// </summary>
public static class CrossPlatformManager {
	public static string SaveFolder;

	public static string DocumentRoot(){
		string root = string.IsNullOrEmpty(SaveFolder) ? Application.persistentDataPath : SaveFolder;
		Directory.CreateDirectory(root);
		return root.EndsWith("/") || root.EndsWith("\\") ? root : root + "/";
	}
}
