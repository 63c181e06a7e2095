/*
 * On start, plays the assigned clip through the assigned audio source via AudioController.
 */
using UnityEngine;

public class EnviromentBuildingSFXController : MonoBehaviour {
	public AudioSource audioSource;
	public AudioClip audioClip;

	public void Start () {
		AudioController.PlayMusic (audioSource, audioClip);
	}
}
