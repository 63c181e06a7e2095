/*
 * Spawns a reward object at a position under a parent transform. Hen shouts give basic coins, or
 * premium coins 2% of the time, and raise OnCreateOnlineCoins; any other reward type loads a
 * random garbage prefab that still counts as basic coins. The spawned object gets a random upward
 * push, and its CoinsReward is initialised with the chosen currency.
 */
using UnityEngine;

public class CoinsRewardCreator : MonoBehaviour
{
	public static string coinsPath = "prefabs/visual/coins";	
	public static string pcoinsPath = "prefabs/visual/pcoins";
	public static string[] garbages = {
		"prefabs/visual/garbages_a",
		"prefabs/visual/garbages_b", 
		"prefabs/visual/garbages_c"
	};
	
	public static int chanceGetPPPersent = 2;

    public static event System.Action OnCreateOnlineCoins;

	public static void CreateRewardCoin(Vector3 v, RewardType rt, Transform parentTransform)
	{
		string _path = string.Empty;
        CurrencyType _ct;


		if(rt == RewardType.HenShout)
		{
			// Range 0..99 below 2 matches 0 and 1, so premium coins appear 2% of the time.
			int _chance = Random.Range(0,100);
			
			if(_chance < CoinsRewardCreator.chanceGetPPPersent )
			{
				_path = pcoinsPath;	
				_ct = CurrencyType.PremiumCoin;
			}
			else
			{
				_path = coinsPath;	
				_ct = CurrencyType.BasicCoin;
			}

            if(OnCreateOnlineCoins != null)
            {
                OnCreateOnlineCoins();
            }
		}
		else
		{
			int i = Random.Range(0,CoinsRewardCreator.garbages.Length);
			_path = CoinsRewardCreator.garbages[i];
            _ct = CurrencyType.BasicCoin;
		}	
		
		GameObject go = (GameObject)Instantiate(Resources.Load(_path));
		
		go.transform.position = v;
		go.transform.parent = parentTransform;
        
		CoinsReward cr = go.GetComponent<CoinsReward>();
		
		// x and z fall in -100..99, so the object pops straight up with a small random sideways
		// drift.
		int x = Random.Range(-100,100 );
		int y = 200;
		int z = Random.Range(-100,100 );	
		
		Vector3 v3 = new Vector3(x,y,z);
		
		
		go.rigidbody.AddForce(v3);
        cr.initCoins(_ct);

        FlurryController.LogEvent("Gen Bonus Coins");
	}
}
