/*
 * Holds a player's coin balances, level and experience, creator slots, login times and newbie
 * bonus flags.
 */
using System.Collections.Generic;
using System;

public class PlayerData{
	
	public int basicCoins;
	
	public int premiumCoins;
	
	public int playerLevel;
	
	public int playerExp;
	
	public int ownProductCreatorSlot;
	
	
	public bool isInitedGame;
	
	
	public System.DateTime lastLogoutTime;
	
	public System.DateTime FirstLoginTime;
	
	public List<bool> didEarnNewbieBonuses;//bonuses that earned when first time login
	

}
