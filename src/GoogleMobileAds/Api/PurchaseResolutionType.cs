namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Used to present to user result of the purchase. Passed in RecordResolution
    /// to ICustomInAppPuchase Interface.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// Failure to purchase.
        /// </summary>
        Failure,

        /// <summary>
        /// Successful Purchase.
        /// </summary>
        Success,

        /// <summary>
        /// User canceled purchase.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The purchase failed because the product requested is invalid.
        /// </summary>
        InvalidProduct,
    }
}
