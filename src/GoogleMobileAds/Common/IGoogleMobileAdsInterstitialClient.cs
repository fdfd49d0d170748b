/*
 * Operations a platform-specific interstitial client provides: create, load a request, check
 * whether loaded, show, destroy.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	internal interface IGoogleMobileAdsInterstitialClient
	{
		void CreateInterstitialAd( string adUnitId );
		void LoadAd( AdRequest request );
		bool IsLoaded();
		void ShowInterstitial();
		void DestroyInterstitial();
	}
}
