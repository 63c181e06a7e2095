/*
 * The two kinds of mediation: ads and takeovers.
 */
namespace Muneris
{
	public enum MediationType
	{
		MEDIATION_ADS,
		MEDIATION_TAKEOVER
	}
}
