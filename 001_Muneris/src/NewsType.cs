/// <summary>
/// Kinds of news item, from store and products to URL news.
/// </summary>
public enum NewsType{
	StoreNews,
	ProductNews,
	StaffNews,
	QuestNews,
	URLNews,
}
