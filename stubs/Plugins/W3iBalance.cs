// Stand-in for the W3i plug-in's W3iBalance (one redeemed currency balance).
public class W3iBalance
{
	public string amount;
}
