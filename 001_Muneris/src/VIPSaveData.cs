using System;

/// <summary>
/// How often each VIP (by assetPath) has appeared, and when the next one may come.
/// </summary>
public class VIPSaveData {
	public SerializableDictionary<string, int> numAppearances;
	public DateTime nextVIPTime;
}
