namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A set of constants used when adding a native ad.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Represents a native ad type with custom, partner-hosted assets.
        /// </summary>
        CustomTemplate,
    }
}
