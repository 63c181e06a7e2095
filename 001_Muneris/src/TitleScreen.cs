/*
 * Survives scene loads, and on any scene other than 0 or 1 drops its AudioListener, fades out,
 * then destroys itself.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
	void Awake () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	void OnLevelWasLoaded (int level)
	{
		if(level != 0 && level != 1)
		{
			Destroy(GetComponent<AudioListener>());
			iTween.ColorTo(this.gameObject, iTween.Hash("a", 0, "time", 1f, "oncomplete", "onFadedOut"));
		}
	}
	
	void onFadedOut()
	{
		Destroy(gameObject);
	}
}
