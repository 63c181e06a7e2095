/*
 * Holds the player's basic and premium coin balances and the two exchange-rate tables, and applies
 * conversions between the currencies. On first use, the static constructor loads both rate tables
 * from XML resources and then seeds a zero balance for each currency. Each conversion looks up a
 * rate entry by a string key, adds the target currency, subtracts the source and raises
 * OnFinishConvertCurrency. InitAmount overwrites both balances at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Currency Controll All Method
/// </summary>
public static class CurrencyController {

    #region Basic Variables

    /// <summary>
    /// Balance per currency; PopulateData seeds enum values 0 and 1, and AddCoins or SpendCoins on
    /// any other key throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<CurrencyType, int> PlayerOwnedCurrency = new Dictionary<CurrencyType, int>();

    /// <summary>
    /// From premium coins to Basic coin
    /// </summary>
    public static Dictionary<string, CurrencyExchangeRate> CurrencyRatioOfPremium = new Dictionary<string, CurrencyExchangeRate>();

    /// <summary>
    /// From basic coin to Premium coins
    /// </summary>
    public static Dictionary<string, CurrencyExchangeRate> CurrencyRatioOfCoins = new Dictionary<string, CurrencyExchangeRate>();

    public static int atLeastConvert = 5000;

    public static int atLeastConvertPP = 50;

    /// <summary>
    /// Additional ratio
    /// </summary>
    public static int changeRatio = 100;

    #endregion

    static CurrencyController() {
        InitXML();
        PopulateData();
    }

    #region Basic Method
    public static void PopulateData() {
        // Only missing keys are added, so existing balances are left untouched.
        for (int i = 0; i < 2; i++) {
            if ( !PlayerOwnedCurrency.ContainsKey( (CurrencyType)i ) )
            {
                PlayerOwnedCurrency.Add((CurrencyType)i, 0);
            }            
        }
    }

    public static void InitXML()
    {
        List<CurrencyExchangeRate> theList = null; 
        int length = 0;

		// Kindle rates are keyed by their basic-coin amount for basic-to-premium lookups; if two
		// rows share a key, only the first is kept.
		theList = new List<CurrencyExchangeRate>(GameSerializer.DeserializeObject2<CurrencyExchangeRate[]>(Resources.Load<TextAsset>("XML/CurrencyExchangeRatesKindle").text));
		length = theList.Count;
        for(int i =0 ; i< length; i++) {
			string key = theList[i].basicCoinsConvertedTo.ToString();
			if(!CurrencyRatioOfCoins.ContainsKey(key))
				CurrencyRatioOfCoins.Add(key, theList[i]);
		}

        // Standard rates are keyed by premium amount, the form that ConvertCoins and
        // ConvertPPToCoins look up.
        theList = new List<CurrencyExchangeRate>(GameSerializer.DeserializeObject2<CurrencyExchangeRate[]>(Resources.Load<TextAsset>("XML/CurrencyExchangeRates").text));
        length = theList.Count;
        for(int i =0 ; i< length; i++) {
            string key = theList[i].premiumCoins.ToString();
            if(!CurrencyRatioOfPremium.ContainsKey(key))
                CurrencyRatioOfPremium.Add(key, theList[i]);
        }
    }

    public static void InitAmount(int ownCoins, int ownPremiumCoins){
        PlayerOwnedCurrency[ CurrencyType.BasicCoin ] = ownCoins;
        PlayerOwnedCurrency[CurrencyType.PremiumCoin] = ownPremiumCoins;
    }

    public static void AddCoins(CurrencyType ct, int amount) {
        PlayerOwnedCurrency[ct] += amount;
    }

    /// <summary>
    /// Subtracts without checking the balance.
    /// </summary>
    public static void SpendCoins( CurrencyType ct, int amount) {
        PlayerOwnedCurrency[ct] -= amount;
    }


    /// <summary>
    /// Raised after both balances of a conversion have been updated; the null check skips it when
    /// there are no subscribers.
    /// </summary>
    public static event Action OnFinishConvertCurrency;
    public static void ConvertCoins(int amount) {
        string key = amount.ToString();
        AddCoins(CurrencyType.BasicCoin, CurrencyRatioOfPremium[key].basicCoinsConvertedTo);
        SpendCoins(CurrencyType.PremiumCoin, amount);
        if( OnFinishConvertCurrency != null ) OnFinishConvertCurrency();
    }
    /// <summary>
    /// The key is the basic-coin cost: for a Kindle row of 5000 basic coins, an amount of 5000
    /// spends that row's basicCoinsConvertedTo and adds its premiumCoins.
    /// </summary>
    public static void ConvertPetPoints(int amount) {
        string key = amount.ToString();
        AddCoins(CurrencyType.PremiumCoin, CurrencyRatioOfCoins[key].premiumCoins);
        SpendCoins(CurrencyType.BasicCoin, CurrencyRatioOfCoins[key].basicCoinsConvertedTo);
        if( OnFinishConvertCurrency != null ) OnFinishConvertCurrency();
    }



    /// <summary>
    /// The rate row named by convertPackName is scaled by convertTimes, but usedAmount is spent as
    /// passed and is not derived from the row.
    /// </summary>
    public static void CustomConvertCoins(int usedAmount, int convertTimes, string convertPackName)
    {
        AddCoins(CurrencyType.BasicCoin, CurrencyRatioOfPremium[convertPackName].basicCoinsConvertedTo * convertTimes);
        SpendCoins(CurrencyType.PremiumCoin, usedAmount);
        if (OnFinishConvertCurrency != null) OnFinishConvertCurrency();
    }

    public static void CustomConvertPetPoints(int usedAmount , int convertTimes, string convertPackName)
    {
        AddCoins(CurrencyType.PremiumCoin, CurrencyRatioOfCoins[ convertPackName].premiumCoins * convertTimes );
        SpendCoins(CurrencyType.BasicCoin, usedAmount);
        if (OnFinishConvertCurrency != null) OnFinishConvertCurrency();
    }

   
    #endregion


}
