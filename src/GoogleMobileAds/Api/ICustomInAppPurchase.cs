namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Interface definition for a custom in-app purchase but not based on any
    /// particular store. If your application uses a service other than Play Store,
    /// you will need to implement the interface.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the product identifier.
        /// </summary>
        /// <value>The product identifier.</value>
        string ProductId { get; }

        /// <summary>
        /// Resolve the purchase as being success or failure on your platform.
        /// Always call RecordResolution on the ICustomInAppPurchase
        /// instance after acting upon the purchase.
        /// </summary>
        /// <param name="resolution">
        /// Resolution.
        /// </param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
