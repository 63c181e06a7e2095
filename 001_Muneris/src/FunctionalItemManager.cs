using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The functional items (robots) placed in the store: the coin robot collects every coin on the
/// floor, the trash robot clears every piece of garbage, each paying as a tap would.
/// </summary>
public class FunctionalItemManager {

	public static Dictionary<FunctionalItemType, string[]> ItemIDs = new Dictionary<FunctionalItemType, string[]>() {
		{ FunctionalItemType.CleanGarbage, new string[]{"3", "53_0"} },
		{ FunctionalItemType.PickAllCoins, new string[]{"3", "52_0"} },
	};

	private static FunctionalItemPanel _Panel;

	public static void Register(FunctionalItemPanel panel) {
		_Panel = panel;
	}

	public static void Reset() {
		_Panel = null;
	}

	public static bool HaveItem(FunctionalItemType fit) {
		return Store.GetNumParkingItems(ItemIDs[fit][0], ItemIDs[fit][1]) > 0;
	}

	/// <summary>
	/// Coins are the HenShout rewards; everything else on the floor is garbage. The player data is
	/// saved once at the end.
	/// </summary>
	public static void Use(FunctionalItemType fit) {
		if (!HaveItem(fit))
			return;

		foreach (CoinsReward cr in Object.FindObjectsOfType(typeof(CoinsReward))) {
			if ((cr.rewardType == RewardType.HenShout) == (fit == FunctionalItemType.PickAllCoins)) {
				cr.setSaveAction(false);
				cr.applyReward();
			}
		}
		GameController.SavePlayerData();

		if (_Panel)
			_Panel.enable(false);
	}
}
