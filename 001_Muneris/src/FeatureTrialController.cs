using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Starts a feature trial only when every check passes: the additional check set by the game,
/// the subclass's condition, the number of trials already given and the waiting time since the
/// last one. The record is saved, so a trial is never given more often than allowed.
/// </summary>
public class FeatureTrialController : MonoBehaviour {

	public delegate bool boolDelegeate();

	public static event Action<FeatureTrial> OnTrialStarted;

	public int maxNumTrials = 1;
	public float hoursBetweenTrials = 24f;

	private static string _SaveFile = "FeatureTrials_versioned.xml";
	private static FeatureTrialController _Instance;
	private static boolDelegeate _AdditionalTrialCheck;
	private static List<FeatureTrial> _Trials;

	protected void Awake() {
		_Instance = this;
	}

	public static void SetAdditionalTrialCheck(boolDelegeate check) {
		_AdditionalTrialCheck = check;
	}

	public static void Reset() {
		_Instance = null;
		_AdditionalTrialCheck = null;
		_Trials = null;
	}

	public static void CheckAndStartTrial(string featureID) {
		if (_Instance == null)
			return;
		if (_AdditionalTrialCheck != null && !_AdditionalTrialCheck())
			return;
		if (!_Instance.checkMeetCondition(featureID))
			return;

		FeatureTrial trial = GetTrial(featureID);
		if (trial.numTrialsStarted >= _Instance.maxNumTrials || DateTime.Now < trial.nextTrialDateTime)
			return;

		trial.numTrialsStarted++;
		trial.nextTrialDateTime = DateTime.Now.AddHours(_Instance.hoursBetweenTrials);
		GameSerializer.SerializeObject(_Trials, CrossPlatformManager.DocumentRoot() + _SaveFile, true);

		if (OnTrialStarted != null)
			OnTrialStarted(trial);
	}

	private static FeatureTrial GetTrial(string featureID) {
		if (_Trials == null) {
			if (File.Exists(CrossPlatformManager.DocumentRoot() + _SaveFile))
				_Trials = ServerSyncController.GetInstanceFromVersionedSave<List<FeatureTrial>>(_SaveFile);
			if (_Trials == null)
				_Trials = new List<FeatureTrial>();
		}

		FeatureTrial trial = _Trials.Find(t => t.featureID == featureID);
		if (trial == null) {
			trial = new FeatureTrial();
			trial.featureID = featureID;
			trial.nextTrialDateTime = DateTime.MinValue;
			_Trials.Add(trial);
		}
		return trial;
	}

	/// <summary>
	/// A feature with no condition of its own never starts a trial.
	/// </summary>
	protected virtual bool checkMeetCondition(string featureID) {
		return false;
	}
}
