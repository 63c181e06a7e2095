/*
 * Keeps an attached AudioSource's volume matched to the shared effect source and wraps its pitch,
 * volume, loop and clip.
 */
using UnityEngine;

public class AudioSourceController : MonoBehaviour {
	public AudioSource audioSource;
	private float _previousVolume;
	private float _currentVolume;

	void Start ()
		{
		base.audio.volume = 0;
		// Subscribed here and removed in OnDestroy so a destroyed component is not called by later
		// toggles.
		AudioController.OnToggleSound += this.onToggleSound;
		getAudioVol();
		base.audio.volume = _currentVolume;
		}

	void OnDestroy () {
		AudioController.OnToggleSound -= this.onToggleSound;
	}

	void getAudioVol() {
		_currentVolume = AudioController.GetSFXAudioSource().volume;
	}

	void onToggleSound(bool on) {
		// After a toggle the effect volume is zero or the restored level, so this source mutes and
		// unmutes with it.
		setVolume(AudioController.GetSFXAudioSource().volume);
	}

	public void setPitch(float currentPitch) {
		this.audioSource.pitch = currentPitch;
		}

	public void setVolume (float currentVolume) {
		this.audioSource.volume = currentVolume;
	}

	public void setLoop (bool isLoop) {
		this.audioSource.loop = isLoop;
	}

	public void setClip (AudioClip audioclip) {
        if (this.audioSource.clip != audioclip)
        {
            this.audioSource.clip = audioclip;
        }
	}
}
