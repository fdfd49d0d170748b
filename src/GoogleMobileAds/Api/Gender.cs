/*
 * Gender values, including Unknown, that can be given with an ad request.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}
