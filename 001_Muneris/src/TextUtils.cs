using System.Text;

/// <summary>
/// Breaks text into lines of at most lineLength characters at spaces, for TextMeshes; a longer
/// word keeps its own line. Existing line breaks are kept.
/// </summary>
public static class TextUtils {
	public static string WordWrap(string text, int lineLength){
		if(string.IsNullOrEmpty(text)) return text;
		StringBuilder sb = new StringBuilder();
		string[] lines = text.Split('\n');
		for(int l = 0; l < lines.Length; l++){
			if(l > 0) sb.Append('\n');
			int lineStart = sb.Length;
			foreach(string word in lines[l].Split(' ')){
				if(sb.Length > lineStart){
					if(sb.Length - lineStart + 1 + word.Length > lineLength){
						sb.Append('\n');
						lineStart = sb.Length;
					}else{
						sb.Append(' ');
					}
				}
				sb.Append(word);
			}
		}
		return sb.ToString();
	}
}
