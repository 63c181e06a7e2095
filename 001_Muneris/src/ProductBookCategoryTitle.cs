/*
 * Holds the two text meshes that nameCategory fills with the same name.
 */
using UnityEngine;

public class ProductBookCategoryTitle : MonoBehaviour {

	public TextMesh categoryTitle;
	public TextMesh categoryTitleBg;
}
