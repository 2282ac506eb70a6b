/*
 * Platform-side contract for a custom native template ad, giving access to its template ID and its
 * named text and image assets, and reporting clicks and impressions.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    internal interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets the CustomNativeTemplateId for the native ad.
        /// </summary>
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
