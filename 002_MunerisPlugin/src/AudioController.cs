/*
 * Keeps one persistent controller that owns a music source and a sound-effect source, reached
 * through static methods that create the controller on first use. Awake discards duplicates, wires
 * both sources into static fields and reapplies the mute choices saved in PlayerPrefs. Muting
 * stores the channel's volume and zeroes it, Update holds a muted channel at zero, and unmuting
 * restores the stored volume. Effects played through the static PlayOneShot and PlayClipAtPoint
 * methods are skipped while sound is off, and those given their own source or a position are
 * scaled by the effect source's volume.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
	{
	// Sound ids: indices into SFXs for PlayOneShot(int).
	public const int BUTTON_CLICKED = 0;
	public const int BUTTON_CLOSE = 1;
	public const int DIALOG_PAGECHANGE = 2;
	public const int BUTTON_SWITCH = 3;
	public const int BUTTON_WAKEUP = 4;
	public const int TAP_PRODUCT = 6;
	public const int MAGIC = 7;
	public const int FAIL_01 = 8;

	/// <summary>
	/// Raised by ToggleSound with the new state so listeners can follow the effect volume;
	/// ToggleMusic raises no event.
	/// </summary>
	public delegate void AudioController_ToggleHandler(bool toggleOn);
	public static event AudioController_ToggleHandler OnToggleSound;

	void Awake ()
		{
		// The search includes this instance, so more than one result means another controller
		// already exists, and this copy removes itself before touching the static fields.
		Object[] otherAudioControllers = FindObjectsOfType(typeof(AudioController));
		if (otherAudioControllers.Length > 1)
			{
			Debug.LogWarning("Multiplae Audio Controller found. Delete redundancy");
			DestroyImmediate(this.gameObject);
			return;
			}
		else
			{
			DontDestroyOnLoad(this.gameObject);
			}

		_AudioController = this;
		// Sources wired in the inspector are kept; otherwise one source per channel is added to
		// this object.
		if (as_BGM == null)
			as_BGM = this.gameObject.AddComponent<AudioSource>();
		if (as_SFX == null)
			as_SFX = this.gameObject.AddComponent<AudioSource>();
		_Audio_BGM = as_BGM;
		_Audio_SFX = as_SFX;
		// Flags are saved as "1" or "0" with "1" as the default; the fields start on, so a saved
		// "0" is applied by toggling, which also records the current volume as the one to restore.
		if (PlayerPrefs.GetString("IsMusicOn", "1") != "1")
			{
			ToggleMusic();
			}
		if (PlayerPrefs.GetString("IsSoundOn", "1") != "1")
			{
			ToggleSound();
			}
		}

	public static AudioController GetAudioController()
		{
		// Adding the component runs its Awake straight away, which fills the static source fields
		// before they are returned.
		if (_AudioController == null)
			{
			GameObject audioControllerGO = new GameObject();
			_AudioController = audioControllerGO.AddComponent<AudioController>();
			}
		return _AudioController;
		}
	public static AudioSource GetBGMAudioSource()
		{
		if (_AudioController == null)
			{
			GameObject audioControllerGO = new GameObject();
			_AudioController = audioControllerGO.AddComponent<AudioController>();
			}
		return _Audio_BGM;
		}
	public static AudioSource GetSFXAudioSource()
		{
		if (_AudioController == null)
			{
			GameObject audioControllerGO = new GameObject();
			_AudioController = audioControllerGO.AddComponent<AudioController>();
			}
		return _Audio_SFX;
		}

	void Update ()
		{
		// Re-zeroes a muted channel every frame, so a volume set while muted, such as through
		// SetMusicVolume, is overridden by the next frame.
		if (!isMusicOn)
			{
			GetBGMAudioSource().volume = 0.0f;
			}
		if (!isSoundOn)
			{
			GetSFXAudioSource().volume = 0.0f;
			}
		}


	/* Functions */
	/* BGM */
	public static void PlayMusic (int index)
		{
		// The index must be within BGMs; when that clip is already assigned nothing happens, even
		// if it is stopped.
		if (GetAudioController().BGMs != null && GetBGMAudioSource().clip != GetAudioController().BGMs[index])
			{
			GetBGMAudioSource().clip = GetAudioController().BGMs[index];
			PlayMusic();
			}
		}
	public static void PlayMusic (AudioClip ac)
		{
		PlayMusic(GetBGMAudioSource(), ac);
		}
	public static void PlayMusic (AudioSource aus, AudioClip ac)
		{
		// Returns without restarting when the clip is already playing on that source.
		if (aus.isPlaying && aus.clip == ac)
			{
			return;
			}
		else
			{
			aus.clip = ac;
			}
		PlayMusic(aus);
		}
	public static void PlayMusic (AudioSource aus)
		{
		aus.Play();
		}
	public static void PlayMusic ()
		{
		GetBGMAudioSource().Play();
		}
	public static void StopMusic ()
		{
		StopMusic(GetBGMAudioSource());
		}
	public static void StopMusic (AudioSource aus)
		{
		aus.Stop();
		}
	public static void PauseMusic ()
		{
		GetBGMAudioSource().Pause();
		}
	public static void ToggleMusic ()
		{
		GetAudioController().isMusicOn = !GetAudioController().isMusicOn;

		if (!GetAudioController().isMusicOn)
			{
			// Example: at volume 0.8, muting stores 0.8 and sets 0, and unmuting sets 0.8 again.
			GetAudioController()._beforeMuteMusicVolume = GetBGMAudioSource().volume;
			GetBGMAudioSource().volume = 0.0f;
			}
		else
			{
			GetBGMAudioSource().volume = GetAudioController()._beforeMuteMusicVolume;
			}

		PlayerPrefs.SetString("IsMusicOn", GetAudioController().isMusicOn ? "1" : "0");
		}
	public static bool IsMusicOn()
		{
		return GetAudioController().isMusicOn;
		}

	/* SFX */
	public static bool IsSoundOn()
		{
		return GetAudioController().isSoundOn;
		}
	public static void ToggleSound ()
		{
		GetAudioController().isSoundOn = !GetAudioController().isSoundOn;
		if (!GetAudioController().isSoundOn)
			{
			GetAudioController()._beforeMuteSoundVolume = GetSFXAudioSource().volume;
			GetSFXAudioSource().volume = 0.0f;
			}
		else
			{
			GetSFXAudioSource().volume = GetAudioController()._beforeMuteSoundVolume;
			}

		PlayerPrefs.SetString("IsSoundOn", GetAudioController().isSoundOn ? "1" : "0");

		if (AudioController.OnToggleSound != null) OnToggleSound(GetAudioController().isSoundOn);
		}

	public static void SetMusicVolume(float v)
		{
		GetBGMAudioSource().volume = v;
		}
	public static void SetSoundVolume(float v)
		{
		GetSFXAudioSource().volume = v;
		}

	public static void PlayOneShot (int index)
		{
		// The index is one of the sound id constants above and must be within SFXs.
		if (GetAudioController().SFXs == null || !GetAudioController().isSoundOn) return;

		GetSFXAudioSource().PlayOneShot (GetAudioController().SFXs[index]);
		}
	public static void PlayOneShot (AudioClip ac)
		{
		if (!GetAudioController().isSoundOn) return;
		GetSFXAudioSource().PlayOneShot(ac);
		}
	public static void PlayOneShot (AudioClip ac, float volume)
		{
		if (!GetAudioController().isSoundOn) return;
		GetSFXAudioSource().PlayOneShot(ac, volume);
		}
	public static void PlayOneShot (AudioSource audioSource)
		{
		if (!GetAudioController().isSoundOn) return;
		// The clip's level is the source's own volume times the effect volume, e.g. 0.5 × 0.8 =
		// 0.4, so effects on other sources follow the global setting.
		audioSource.PlayOneShot(audioSource.clip, audioSource.volume * GetSFXAudioSource().volume);
		}
	public static void PlayOneShot (AudioSource audioSource, float audioVolume)
		{
		if (!GetAudioController().isSoundOn) return;
		audioSource.PlayOneShot(audioSource.clip, audioVolume * GetSFXAudioSource().volume);
		}
	public static void PlayOneShot (AudioSource audioSource, AudioClip ac)
		{
		if (!GetAudioController().isSoundOn) return;
		audioSource.PlayOneShot(ac, audioSource.volume * GetSFXAudioSource().volume);
		}
	public static void PlayOneShot (AudioSource audioSource, AudioClip ac, float audioVolume)
		{
		if (!GetAudioController().isSoundOn) return;
		audioSource.PlayOneShot(ac, audioVolume * GetSFXAudioSource().volume);
		}

	public static void PlayClipAtPoint (AudioClip ac, Vector3 pos, float audioVolume)
		{
		if (!GetAudioController().isSoundOn) return;
		AudioSource.PlayClipAtPoint(ac, pos, audioVolume * GetSFXAudioSource().volume);
		}
	public static void PlayClipAtPoint (AudioClip ac, Vector3 pos)
		{
		if (!GetAudioController().isSoundOn) return;
		AudioSource.PlayClipAtPoint(ac, pos, GetSFXAudioSource().volume);
		}

	private static AudioController _AudioController;
	private static AudioSource _Audio_BGM;
	private static AudioSource _Audio_SFX;

	public AudioSource as_BGM;
	public AudioSource as_SFX;
	public AudioClip[] BGMs;
	public AudioClip[] SFXs;
	public float soundVolume = 1.0f;

	public bool isMusicOn = true; // check current status of music (pro: channel no need to check if any music is played. cons:must only control music after using this script)
	public bool isSoundOn = true;

	/// <summary>
	/// Volumes captured at the moment of muting, restored by the next unmute.
	/// </summary>
	private float _beforeMuteMusicVolume;
	private float _beforeMuteSoundVolume;
	}
