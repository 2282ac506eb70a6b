namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An enumeration of type resulting handling a custom in-app purchase.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// User failed to complete the purchase.
        /// </summary>
        Failure,

        /// <summary>
        /// User successfully completed the purchase.
        /// </summary>
        Success,

        /// <summary>
        /// User cancelled the purchase in-progress.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Product ID is unknown/does not exist.
        /// </summary>
        InvalidProduct
    }
}
