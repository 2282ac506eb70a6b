/*
 * Platform-side contract for an ad loader: LoadAd starts a request, and its outcome arrives
 * through one of the two events.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    internal interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads the adloader for a native ad.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
