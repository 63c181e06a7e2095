/*
 * PhotoBtn taps arrive in clicked. TakePhoto runs a coroutine that hides the panels, waits a
 * frame, saves the screen as a PNG under persistentDataPath and shows the panels again; Upload
 * posts that file through SocialNetworkingController. Three flags tie the steps together:
 * _isTakingPhoto keeps captures from overlapping, _hasPhoto makes upload wait for a saved photo,
 * and _postAfterLogin lets an upload that first needed a login resume from onLogin. Awake
 * subscribes to the login and post events, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Photo mode's camera: takes a screenshot of the café with the UI hidden, saves it, and shares
/// the last photo on Facebook (logging in first when needed).
/// </summary>
public class PhotoTakingAndUploadSystem : MonoBehaviour {

	public static event Action OnFinishSavePhoto;

	public GameObject freeCamPanel;
	public bool isFreeCamPanelActiveBeforePhotoShot;
	public string photoCaption = "My café!";

	/// <summary>
	/// A fixed name, so each new capture overwrites the previous photo.
	/// </summary>
	private static string _PhotoFileName = "CafePhoto.png";
	private static PhotoTakingAndUploadSystem _Instance;

	private bool _isTakingPhoto;
	/// <summary>
	/// Only set by a capture in this session, so an older saved file is not uploaded.
	/// </summary>
	private bool _hasPhoto;
	private bool _postAfterLogin;

	public static PhotoTakingAndUploadSystem GetInstance() {
		return _Instance;
	}

	void Awake() {
		_Instance = this;
		SocialNetworkingController.OnSuccessedLogin += onLogin;
		SocialNetworkingController.OnFailedLogin += onFailed;
		SocialNetworkingController.OnSuccessedPost += onPosted;
		SocialNetworkingController.OnFailedPost += onFailed;
	}

	void OnDestroy() {
		SocialNetworkingController.OnSuccessedLogin -= onLogin;
		SocialNetworkingController.OnFailedLogin -= onFailed;
		SocialNetworkingController.OnSuccessedPost -= onPosted;
		SocialNetworkingController.OnFailedPost -= onFailed;
	}

	public void clicked(PhotoBtn.BtnType type) {
		switch (type) {
		case PhotoBtn.BtnType.TakePhoto:
			// Taps during a pending capture are ignored, so one coroutine writes the file at a
			// time.
			if (!_isTakingPhoto)
				StartCoroutine(takePhoto());
			break;
		case PhotoBtn.BtnType.Upload:
			uploadPhoto();
			break;
		case PhotoBtn.BtnType.Close:
			GameView.ClosePhotoMode();
			break;
		}
	}

	/// <summary>
	/// The UI is hidden for the frame the screenshot is taken in.
	/// </summary>
	private IEnumerator takePhoto() {
		_isTakingPhoto = true;
		isFreeCamPanelActiveBeforePhotoShot = freeCamPanel.active;
		GameView.TakePhotoHidePanel(false);
		// The one-frame wait lets the hidden panels leave the screen before it is read.
		yield return null;

		Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		shot.Apply();
		File.WriteAllBytes(photoPath(), shot.EncodeToPNG());
		// The texture is only needed for encoding, so it is destroyed once the PNG is written.
		Destroy(shot);

		GameView.TakePhotoHidePanel(true);
		_hasPhoto = true;
		_isTakingPhoto = false;
		ToastController.ShowToast("Photo saved!");

		if (OnFinishSavePhoto != null)
			OnFinishSavePhoto();
	}

	private void uploadPhoto() {
		if (!_hasPhoto) {
			ToastController.ShowToast("Take a photo first!");
			return;
		}

		if (!SocialNetworkingController.IsLoggedIn()) {
			// Remembered so that onLogin retries this upload after a successful login; onFailed
			// clears it.
			_postAfterLogin = true;
			SocialNetworkingController.LoginWithRequestedPermissions();
			return;
		}

		if (Application.platform == RuntimePlatform.Android)
			SocialNetworkingController.PostImage(File.ReadAllBytes(photoPath()), photoCaption);
		else
			SocialNetworkingController.PostImage(photoPath(), photoCaption);
		ToastController.ShowToast("Uploading photo...");
	}

	private static string photoPath() {
		return Application.persistentDataPath + "/" + _PhotoFileName;
	}

	private void onLogin() {
		if (_postAfterLogin) {
			// Cleared before the retry, so a later login does not post again.
			_postAfterLogin = false;
			uploadPhoto();
		}
	}

	private void onPosted() {
		ToastController.ShowToast("Photo shared!");
	}

	private void onFailed() {
		_postAfterLogin = false;
		ToastController.ShowToast("Cannot connect to Facebook, please try again later.");
	}
}
