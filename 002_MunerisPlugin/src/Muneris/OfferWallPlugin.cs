/*
 * A plugin that shows an offer wall through a takeover delegate and counts offers.
 */
namespace Muneris
{
	public interface OfferWallPlugin : Plugin
	{
		void ShowOfferWall( TakeoverDelegate del );
		int GetOfferCount();
	}
}
