using UnityEngine;

public class callGain : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		
		Vector3 pos = transform.position;
		
		RecieveAndSpendCoinEffController.CreateGainCoinsEff(pos, 100);
	}
}
