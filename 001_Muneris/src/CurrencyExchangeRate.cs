/*
 * One exchange-rate row: a premium amount and the basic coins it converts to.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CurrencyExchangeRate {
	public int premiumCoins;
	public int basicCoinsConvertedTo;
}
