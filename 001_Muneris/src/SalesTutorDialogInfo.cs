/*
 * Holds the sales tutorial dialog's text meshes, icon renderer, action button and shown entry.
 */
using UnityEngine;

public class SalesTutorDialogInfo : MonoBehaviour {
	public TextMesh titleText;
	public TextMesh descText;
	public TextMesh btnText;
	
	public SalesTutorData currentSalesTutorData;
	
	public Renderer displayIconRen;
	public GameObject button;
}
