/*
 * Holds the text meshes, icon renderer and level objects that one product-book entry shows for a
 * category and item index; productSelectionLock only toggles the lock object recursively.
 */
using UnityEngine;

public class ProductBookSelectionInfo : MonoBehaviour {
	
	public string categoryIndex;
	public string itemIndex;
	public TextMesh productName;
	public TextMesh productionFee;
	public TextMesh expGain;
	public TextMesh coinsEarn;
	public TextMesh preparationTime;
	public TextMesh numPlatesPerPreparation;
	
	public TextMesh lvDisplay;
	public TextMesh unlockLvDisplayText;
	public Renderer productIcon;
	public GameObject lvBar;
	public GameObject 	lvLock;
	public GameObject[] productLvRating;
	
	
	public void productSelectionLock(bool isOn){
		lvLock.SetActiveRecursively(isOn);
	}
}
