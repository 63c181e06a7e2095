/*
 * Shows the version on a text mesh and, after a touch held for triggerTime seconds, swaps to an
 * encrypted device identifier. The next hold swaps back.
 */
using UnityEngine;

public class VersionUDIDSwitcher : MonoBehaviour 
{
	public TextMesh tm_version;

	public float triggerTime = 3.0f;

	private string _originalText;
	private bool _isShowingVersion = true;
	/// <summary>
	/// Infinity means no toggle is pending; a touch start arms it, and a touch end or cancel
	/// disarms it.
	/// </summary>
	private float _nextToggleTime = Mathf.Infinity;

	void Awake()
	{
		tm_version.text = "v" + CurrentPlatformSetting.version;
		_originalText = tm_version.text;
	}

	void FingerBegin(FingerTouch fingerTouch)
	{
		_nextToggleTime = Time.time + triggerTime;
	}

	void FingerEnd(FingerTouch fingerTouch)
	{
		_nextToggleTime = Mathf.Infinity;
	}

	void FingerCancel()
	{
		_nextToggleTime = Mathf.Infinity;
	}
	
	void Update()
	{
		checkToggle();
	}

	void checkToggle()
	{
		if(Time.time >= _nextToggleTime)
		{
			if(_isShowingVersion)
				showUDID();
			else
			{
				tm_version.text = _originalText;
			}

			_isShowingVersion = !_isShowingVersion;

			_nextToggleTime = Mathf.Infinity;
		}
	}

	void showUDID()
	{

		// On other platforms the text stays as it is, yet the flag still flips, so the next hold
		// rewrites the version text.
		if(CurrentPlatformSetting.currentPlatform == Platform.UnknownAndroid
			|| CurrentPlatformSetting.currentPlatform == Platform.GooglePlayAndroid)
		{
			tm_version.text = SecurityUtils.Encrypt(SystemInfo.deviceUniqueIdentifier);
		}
	}
}
