using UnityEngine;

/// <summary>
/// A button of the photo mode panel.
/// </summary>
public class PhotoBtn : GUI3D {
	public enum BtnType {
		TakePhoto,
		Upload,
		Close,
	}

	public BtnType btnType;
	public PhotoTakingAndUploadSystem photoSystem;

	void FingerBegin(FingerTouch fingerTouch) {
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		photoSystem.clicked(btnType);
	}
}
