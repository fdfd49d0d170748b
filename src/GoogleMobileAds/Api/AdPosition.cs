/*
 * Two screen positions, top or bottom, for placing a banner ad.
 */
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}
}
