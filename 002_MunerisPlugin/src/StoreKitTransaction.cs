/*
 * Holds one purchase's product identifier, receipt text and quantity; transactionFromString
 * returns a fresh instance with default fields without reading its input, and ToString formats all
 * three.
 */
using UnityEngine;

public class StoreKitTransaction
{
	public string productIdentifier;
	public string base64EncodedTransactionReceipt;
	public int quantity;


	public static StoreKitTransaction transactionFromString( string transactionString )
	{		
		var retState = new StoreKitTransaction();			
		return retState;
	}


    public override string ToString()
	{
		return string.Format( "<StoreKitTransaction>\nID: {0}\nReceipt: {1}\nQuantity: {2}", productIdentifier, base64EncodedTransactionReceipt, quantity );
    }
}
