/// <summary>
/// Named cameras the game can target: main view, face-cam UI variants, and pickable objects.
/// </summary>
public enum CameraType{
	Main,
	FaceCamUIs_NonScaled,
	FaceCamUI,
	Pickable
}
