namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An interface for a class to handle in-app purchase from Google's Mobile Advertising SDK.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// A message from Google's Mobile Advertising SDK that an in-app purchase has occurred.
        /// </summary>
        /// <param name="purchase">A purchase result containing the data for the purchase
        /// that has been made.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
