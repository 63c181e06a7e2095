/*
 * Shows a one-time premium-coin gift in the scene. On start, the gift is removed if the saved
 * bonus count has already reached underNumToGetBonus. A click grants bonusGift premium coins with
 * an effect and spawns a particle at the gift. It then increments and saves the count, destroys
 * the gift, and removes the particle after giftAfterActiveStayTime seconds.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentBonusSystem : MonoBehaviour {
	public GameObject giftObj;
	public GameObject particleObj;
	public float giftAfterActiveStayTime = 2.0f;
	public int bonusGift = 30;
	public int underNumToGetBonus = 1;
	public string effect = "particle/event/particle_gift";

	public void Start () {
		checkDisplayBonus ();
	}

	public void checkDisplayBonus () {
		if (GameData.GameStatisticsDatas.numOfGetBonus >= underNumToGetBonus) {
			destoryBonusGiftObj ();
		}
	}

	public void clickedActive () {
		AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
		// Must run before destoryBonusGiftObj, because createBonusIcon reads giftObj's position
		// and does nothing once the gift is gone.
		createBonusIcon ();
		GameData.GameStatisticsDatas.numOfGetBonus = GameData.GameStatisticsDatas.numOfGetBonus + 1;
		GameData.SaveGameStatisticsData ();
		destoryBonusGiftObj ();
		StartCoroutine (destoryParticle ());
	}

	public IEnumerator destoryParticle () {
		yield return new WaitForSeconds (giftAfterActiveStayTime);
		destoryParticleObj ();
	}

	public void destoryBonusGiftObj () {
		if (giftObj != null)
			Destroy (giftObj);
	}

	public void destoryParticleObj () {
		if (particleObj != null)
			Destroy (particleObj);
	}

	public void createBonusIcon () {
		if (giftObj != null) {
			RecieveAndSpendCoinEffController.CreateGainPremiumCoinsEff (giftObj.transform.position, bonusGift);
			GameController.AddCoins (CurrencyType.PremiumCoin, bonusGift);

			particleObj = (GameObject)Instantiate (Resources.Load (effect));
			particleObj.transform.position = giftObj.gameObject.transform.position;
		}
	}
}
