namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Describes the result of a valid in-app purchase.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the product ID of the in-app purchase.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Finishes the purchase transaction.
        /// </summary>
        void FinishPurchase();
    }
}
