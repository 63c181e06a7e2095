using System;

/// <summary>
/// One feature's trial record: how many times it was offered and when it may be offered again.
/// </summary>
public class FeatureTrial {
	public string featureID;
	public int numTrialsStarted;
	public DateTime nextTrialDateTime;
}
