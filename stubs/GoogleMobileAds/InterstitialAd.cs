// Stand-in for the mobile ads plugin's interstitial: no network and no ad service. It works through
// the plugin's client and listener interfaces with a client that loads at once and, when shown,
// opens and closes as a user who closes the ad would. What happens is logged with Debug.Log.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd : IAdListener
	{
		private IGoogleMobileAdsInterstitialClient client;

		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;

		public InterstitialAd(string adUnitId)
		{
			client = new StandInInterstitialClient(this);
			client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request) { client.LoadAd(request); }

		public bool IsLoaded() { return client.IsLoaded(); }

		public void Show() { client.ShowInterstitial(); }

		public void Destroy() { client.DestroyInterstitial(); }

		void IAdListener.FireAdLoaded() { Debug.Log("[ad] interstitial loaded"); }

		void IAdListener.FireAdFailedToLoad(string message) { Debug.Log("[ad] interstitial failed to load: " + message); }

		void IAdListener.FireAdOpened()
		{
			Debug.Log("[ad] interstitial shown");
			if (AdOpened != null)
				AdOpened(this, EventArgs.Empty);
		}

		void IAdListener.FireAdClosing()
		{
			if (AdClosing != null)
				AdClosing(this, EventArgs.Empty);
		}

		void IAdListener.FireAdClosed() { Debug.Log("[ad] interstitial closed"); }

		void IAdListener.FireAdLeftApplication() { }
	}

	public class AdRequest
	{
		public List<string> TestDevices { get; private set; }

		private AdRequest(List<string> testDevices) { TestDevices = testDevices; }

		public class Builder
		{
			private List<string> testDevices = new List<string>();

			public Builder AddTestDevice(string deviceId)
			{
				testDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build() { return new AdRequest(testDevices); }
		}
	}

	/// <summary>
	/// Banner size; named by the banner client interface, no banner is shown here.
	/// </summary>
	public class AdSize { }
}

namespace GoogleMobileAds.Common
{
	using GoogleMobileAds.Api;

	internal class StandInInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		private IAdListener listener;
		private bool loaded;

		public StandInInterstitialClient(IAdListener listener) { this.listener = listener; }

		public void CreateInterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			listener.FireAdLoaded();
		}

		public bool IsLoaded() { return loaded; }

		public void ShowInterstitial()
		{
			if (!loaded)
				return;
			loaded = false;
			listener.FireAdOpened();
			listener.FireAdClosing();
			listener.FireAdClosed();
		}

		public void DestroyInterstitial() { loaded = false; }
	}
}
