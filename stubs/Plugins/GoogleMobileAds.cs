/*
 * Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api: BannerView,
 * InterstitialAd, AdRequest, AdSize and the event argument classes), as addManager.cs and
 * src/GoogleMobileAds/Common use it. No network: LoadAd "loads" at once (OnAdLoaded, or
 * OnAdFailedToLoad when there is no ad unit id), a loaded ad "shows" by logging, and a shown
 * interstitial is closed at once (OnAdOpening, then OnAdClosed). Events are raised synchronously.
 * The enums and interfaces in src/GoogleMobileAds stay there.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build ()
			{
				return new AdRequest ();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize ();
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private string adUnitId;
		private AdPosition position;

		public BannerView (string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.position = position;
		}

		public void LoadAd (AdRequest request)
		{
			if (string.IsNullOrEmpty (adUnitId)) {
				if (OnAdFailedToLoad != null)
					OnAdFailedToLoad (this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
				return;
			}
			Debug.Log ("Ad stand-in: banner " + adUnitId + " shown at " + position);
			if (OnAdLoaded != null)
				OnAdLoaded (this, EventArgs.Empty);
		}

		public void Destroy ()
		{
			Debug.Log ("Ad stand-in: banner " + adUnitId + " removed");
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private string adUnitId;
		private bool loaded;

		public InterstitialAd (string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd (AdRequest request)
		{
			if (string.IsNullOrEmpty (adUnitId)) {
				if (OnAdFailedToLoad != null)
					OnAdFailedToLoad (this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
				return;
			}
			loaded = true;
			if (OnAdLoaded != null)
				OnAdLoaded (this, EventArgs.Empty);
		}

		public bool IsLoaded ()
		{
			return loaded;
		}

		public void Show ()
		{
			if (!loaded)
				return;
			loaded = false;
			Debug.Log ("Ad stand-in: interstitial " + adUnitId + " shown");
			if (OnAdOpening != null)
				OnAdOpening (this, EventArgs.Empty);
			if (OnAdClosed != null)
				OnAdClosed (this, EventArgs.Empty);
		}

		public void Destroy ()
		{
			loaded = false;
		}
	}
}
