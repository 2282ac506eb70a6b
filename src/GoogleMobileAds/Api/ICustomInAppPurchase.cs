namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Describes the result of a valid custom in-app purchase.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the product ID of the in-app purchase.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Records the handling result for the validated purchase.
        /// </summary>
        /// <param name="resolution">The resulting type after processing
        /// the in-app purchase.</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
