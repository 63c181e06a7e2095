/*
 * Component holding a product's display name, which ProductCounter notes read.
 */
using UnityEngine;

public class ProductData : MonoBehaviour{
	
	public string name;
	
	
}
