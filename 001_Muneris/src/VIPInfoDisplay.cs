/*
 * Holds the text mesh whose text and renderer material VIPInfoController sets for one stat bar.
 */
using UnityEngine;

public class VIPInfoDisplay : MonoBehaviour {
	public TextMesh theDisplayValueText;
}
