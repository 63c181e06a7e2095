using UnityEngine;

/// <summary>
/// Floating note over a selected item (prefabs/notes/normalNote, actionNote): one TextMesh per line.
/// </summary>
public class NormalNote : MonoBehaviour
{
	public TextMesh[] tm_texts;

	public void setText(int index, string s)
	{
		tm_texts[index].text = s;
	}

	public void enable(bool b)
	{
		gameObject.SetActiveRecursively(b);
	}
}
