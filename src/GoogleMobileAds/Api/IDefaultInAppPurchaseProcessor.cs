namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An interface for a class to handle in-app purchase from Google's Mobile Advertising SDK.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// A message from Google's Mobile Advertising SDK that an in-app purchase has occured.
        /// </summary>
        /// <param name="result">The result of the processed in-app purchase</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Checks whether the specified sku is valid according to the application's base64 key.
        /// </summary>
        /// <param name="sku">The specified product Id.</param>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Gets the android public key used for validating purchases.
        /// </summary>
        string AndroidPublicKey { get; }
    }
}
