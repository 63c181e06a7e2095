/// <summary>
/// Actions of the news buttons: previous page, next page, go to target.
/// </summary>
public enum NewsBtnType{
	PrevPage,
	NextPage,
	GoTarget,
}
