/*
 * Fills the area-expansion dialog for the next store size and forwards the chosen payment to
 * MarketSystem. init reads the current grid size, fetches the coin and premium entries for a grid
 * one row and one column larger, and writes the prices. It also dims and disables the coin button
 * when the player's level is below the unlock level. init must run before any buy click, since the
 * buy handler reads the entries it stores.
 */
using UnityEngine;

public class ExpandAreaDialogController : MonoBehaviour {
	public TextMesh title;
	public TextMesh coinsDialog_Text;
	public TextMesh premiumCoinsDialo_Text;
	public GameObject coinsBuyBtn;
	public GameObject premiumCoinsBtn;
	
	private MarketItemData midc;
	private MarketItemData midpc;

	public void init ()
	{
		// Rows and columns are both grown by one for the next size.
		int nowCols = Store.CurrentStore.storeData.numCols;
		int nowRows = Store.CurrentStore.storeData.numRow;
		int playerLV = GameData.CurrentPlayerData.playerLevel;

		// With 5 rows and 4 columns, the key is "6_5", matching ExpansionMarketDatas entries
		// "6_5_coins" and "6_5_premiumCoins"; a missing size throws.
		string indexKey = (nowRows + 1) +"_"+(nowCols+1);
		midc = InventorySystem.ExpansionMarketDatas[indexKey+"_coins"];
		midpc = InventorySystem.ExpansionMarketDatas[indexKey+"_premiumCoins"];

		title.text = "Expand to "+(nowRows+1) +"x"+(nowCols+1) +"!";
		premiumCoinsDialo_Text.text = "Expand for "+midpc.buyPremiumPrice+" Diamonds!";

		// Only the coin option is level-gated; the unlock level comes from the marketing entry
		// whose item id matches the coin entry.
		int lvNeeded = InventorySystem.MarketingItemDatas[ GameData.GetFullItemID(midc.categoryIndex,midc.itemIndex)].lvUnlock;
		if(lvNeeded > playerLV ){
			coinsDialog_Text.text = "Expand for "+midc.buyPrice +" Coins!\n(Unlock By Lv "+lvNeeded+"!)";
			enableCoinsBuyBtn (false);
		}else{
			coinsDialog_Text.text = "Expand for "+midc.buyPrice +" Coins!";
			enableCoinsBuyBtn (true);
		}
	}

	public void enableCoinsBuyBtn (bool isOn)
	{
		float _alpha = isOn ? 1.0f : 0.3f;
		Color _c = coinsBuyBtn.renderer.material.color;
		coinsBuyBtn.renderer.material.color = new Color(_c.r, _c.g, _c.b, _alpha);
		// Turning off the collider makes the dimmed button ignore touches.
		coinsBuyBtn.collider.enabled = isOn;
	}

	public void clickedExpandAreaBuyBtn( ExpandAreaBuyBtnType eabbt )
	{
		switch(eabbt){
		case ExpandAreaBuyBtnType.BuyByCoins:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			MarketSystem.ConfirmExpandArea(midc.categoryIndex, midc.itemIndex, true);
			break;
		case ExpandAreaBuyBtnType.BuyByPremiumCoins:
			AudioController.PlayOneShot(AudioController.BUTTON_CLICKED);
			MarketSystem.ConfirmExpandArea(midpc.categoryIndex, midpc.itemIndex, true);
			break;
		}
	}
}
