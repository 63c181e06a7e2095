/// <summary>
/// Coin-conversion buttons: six fixed packs numbered from zero, plus a custom pack.
/// </summary>
public enum ConvertGameCoinsBtnType{
	Pack0=0,
	Pack1,
	Pack2,
	Pack3,
	Pack4,
	Pack5,
	CustomPack
}
