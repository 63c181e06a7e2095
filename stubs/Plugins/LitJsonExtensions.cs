// Small addition to the served LitJson package: JsonData.HasKey and GetInt, which the Muneris SDK code calls (LitJson 0.19 has ContainsKey and an explicit IJsonWrapper.GetInt).
using LitJson;

public static class LitJsonExtensions
{
	public static bool HasKey( this JsonData data, string key )
	{
		return data.IsObject && data.ContainsKey( key );
	}

	public static int GetInt( this JsonData data )
	{
		return ( (IJsonWrapper)data ).GetInt();
	}
}
