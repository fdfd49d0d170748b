/*
 * Wraps one interstitial ad. init must run first, because every other method uses the ad it
 * creates. loadInterstitial then requests content, and showInterstitial displays the ad only once
 * it has loaded, reporting whether it did. When shown, the ad triggers the level change and frees
 * itself on closing.
 */
using UnityEngine;

using GoogleMobileAds.Api;
using System;


public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    /// <summary>
    /// The constructor discards its argument; the attribute carries no state.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type type) { }
}

public class InterstitialController
{

    private InterstitialAd andr_interstitial;

    private string adUnitId = "YOUR_AD_UNIT_ID";

    public InterstitialController()
    {
       
    }

    public void init()
    {
        // Initialize an InterstitialAd.
        this.andr_interstitial = new InterstitialAd(this.adUnitId);
    }

    public void loadInterstitial()
    {
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("YOUR_TEST_DEVICE_ID")
                .Build();

        this.andr_interstitial.LoadAd(request);
         
    }

    public bool isLoaded() {
        return this.andr_interstitial.IsLoaded();
    }

    public bool showInterstitial(string levelToLoad) {
        if (andr_interstitial.IsLoaded())
        {
            // The level loads as soon as the ad opens, so the next scene is ready behind it.
            this.andr_interstitial.AdOpened += (object sender, System.EventArgs e) =>
            {
                Application.LoadLevel(levelToLoad);
            };

            // Closing the ad destroys it, so showing another means calling init and
            // loadInterstitial again.
            this.andr_interstitial.AdClosing += (object sender, System.EventArgs e) =>
            {
                this.andr_interstitial.Destroy();
            };

            this.andr_interstitial.Show();
            return true;
        }
        else {
            return false;
        }
    }

    public void destroyInterstitial() {
        this.andr_interstitial.Destroy();
    }

}
