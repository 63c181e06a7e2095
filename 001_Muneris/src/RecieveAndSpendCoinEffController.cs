/*
 * Static helpers that spawn floating coin labels. Gain and spend differ only in the sign text, and
 * basic and premium coins only in the prefab. GenerateEff places the clone at v, writes the sign
 * and amount, pushes it up with a YPower force on its rigidbody, and then calls init to start the
 * fade and removal. Each prefab needs CoinsDisplayInfo and a Rigidbody.
 */
using UnityEngine;

public class RecieveAndSpendCoinEffController : MonoBehaviour {

	public static string CoinsDisplayPath = "prefabs/visual/coinsDisplay";
	
	public static string PremiumuCoinsDisplayPath = "prefabs/visual/premiumCoinsDisplay";
	
	public static int YPower = 25;

	public static void CreateGainCoinsEff(Vector3 v, int coins){
		GenerateEff(Resources.Load(CoinsDisplayPath) as GameObject, v, coins, "+");
	}
	
	public static void CreateGainPremiumCoinsEff(Vector3 v, int coins){
		GenerateEff(Resources.Load(PremiumuCoinsDisplayPath) as GameObject, v, coins, "+");
	}
	
	public static void CreateSpendCoinsEff(Vector3 v, int coins){
		GenerateEff(Resources.Load(CoinsDisplayPath) as GameObject, v, coins, "-");
	}
	
	public static void CreateSpendPremiumCoinsEff(Vector3 v, int coins){
		GenerateEff(Resources.Load(PremiumuCoinsDisplayPath) as GameObject, v, coins, "-");
	}
	
	private static void GenerateEff(GameObject prefab, Vector3 v, int amount, string sign){
		GameObject eff = Instantiate(prefab) as GameObject;
		eff.transform.position = v;
		CoinsDisplayInfo cdInfo = eff.GetComponent<CoinsDisplayInfo>();
		cdInfo.gainOrSpendIconText.text = sign;
		// The amount is written as given. For example, CreateSpendCoinsEff(v, 30) shows "-" and
		// "30".
		cdInfo.coinsText.text = amount+"";
		
		Vector3 UpForce = new Vector3(0,YPower,0);
		eff.rigidbody.AddForce(UpForce);
		cdInfo.init();
	}
	
}
