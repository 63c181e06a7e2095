/*
 * Per-car settings; the moving-object controller reads the max speed, audio clip and audio source.
 */
using UnityEngine;

public class EnviromentCarInfo : MonoBehaviour {
	public float maxSpeed;
	public int unlockLv;
	public AudioClip carAudioClip;
	public AudioSource carAudioSource;
}
