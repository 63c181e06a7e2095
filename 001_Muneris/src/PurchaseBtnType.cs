/// <summary>
/// Premium-coin packs and offer entries that a PurchaseBtn passes to purchase.
/// </summary>
public enum PurchaseBtnType{
	Product0,
	Product1,
	Product2,
	Product3,
	Product4,
	Product5,
	Tapjoy,
	Offer1,
	Offer2,
}
