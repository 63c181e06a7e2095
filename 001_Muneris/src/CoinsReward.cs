/*
 * Tappable coin pickup that pays out once: it works out an amount, boosted while the player's
 * picked-bonus count is within the double or one-and-a-half thresholds, then shows a gain effect,
 * credits the host or records a neighbour pickup, raises OnCollectCoins, logs it and destroys
 * itself. initCoins sets the currency and re-arms clicking, and setSaveAction decides whether the
 * credit is saved.
 */
using UnityEngine;

public class CoinsReward : MonoBehaviour
{
	public RewardType rewardType = RewardType.HenShout;
	public int coinAmount = 0;	
	public int randomCoinLimit = 0;
	public CurrencyType currencyType;
	private bool _canClick = true;
	public static string starEffPath = "prefabs/visual/coins";	
	private bool _saveAction = true;

	public static event System.Action<RewardType,bool,CurrencyType,int> OnCollectCoins;
	
	public void initCoins(CurrencyType ct)
	{
		_canClick = true;
		currencyType = ct;
	}
	
    public void applyReward()
    {
        if (!_canClick)
            return;

        // Cleared first, so later calls in the same frame, before Destroy takes effect, return
        // early.
        _canClick = false;
        
        // Integer Random.Range excludes its upper bound, so coinAmount 10 and randomCoinLimit 5
        // give 10 to 14.
        int _addCoins =  coinAmount + Random.Range(0, randomCoinLimit);

        if(GameData.GameStatisticsDatas.numOfPickBonus <= GameController.DoubleBonusTimes)
        {            
            // Uses only coinAmount, so 10 becomes 20 whatever the random roll was.
            _addCoins = coinAmount * 2;
        }
        else if (GameData.GameStatisticsDatas.numOfPickBonus <= GameController.OneFiveBonusTimes)
        {            
            // Example: 13 becomes floor(19.5) = 19.
            _addCoins = (int)Mathf.Floor(_addCoins * 1.5f);
        }

        
        if(currencyType == CurrencyType.PremiumCoin)
        {
            RecieveAndSpendCoinEffController.CreateGainPremiumCoinsEff(gameObject.transform.position, _addCoins);
        }        
        else
        {
            RecieveAndSpendCoinEffController.CreateGainCoinsEff(gameObject.transform.position, _addCoins);
        }

        if(GameData.IsHostPlayer)
        {
            GameController.AddCoins(currencyType, _addCoins, _saveAction);
        }
        else
        {
            GameController.PickUpNeighbourCoin(currencyType, _addCoins);
        }

        if( OnCollectCoins != null)
        {
            OnCollectCoins(rewardType, _saveAction, currencyType, _addCoins);
        }

        FlurryController.LogEvent("Get Bonus Coins Type", currencyType == CurrencyType.PremiumCoin ? "Pet Points" : "Coins", _addCoins.ToString());
        Destroy(gameObject);
    }
	
	public void setSaveAction(bool b)
	{
		this._saveAction = b;
	}
    
}
