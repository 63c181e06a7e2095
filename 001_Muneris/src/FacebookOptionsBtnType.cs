/// <summary>
/// Facebook options dialog buttons: login, logout and close, numbered from zero.
/// </summary>
public enum FacebookOptionsBtnType {
	Login = 0,
	Logout,
	Close
}
