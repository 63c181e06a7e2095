// Small replacement for the MiniJSON script: JsonEncode handed on to System.Text.Json.
public static class MiniJSON
{
	public static string JsonEncode( object json )
	{
		return System.Text.Json.JsonSerializer.Serialize( json );
	}
}
