using System.Collections.Generic;
using LitJson;

/// <summary>
/// Reads a flat JSON object (the save server's answers) into strings; null when the text is not one.
/// </summary>
public static class JsonSerializer {
	public static Dictionary<string, string> ToDictionary(string json){
		try{
			JsonData data = JsonMapper.ToObject(json);
			if(!data.IsObject) return null;
			Dictionary<string, string> dict = new Dictionary<string, string>();
			foreach(string key in data.Keys){
				JsonData value = data[key];
				dict[key] = value == null ? null : (value.IsString ? (string)value : value.ToJson());
			}
			return dict;
		}catch(System.Exception){
			return null;
		}
	}
}
