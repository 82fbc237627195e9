namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specify the user's gender to be used in ad targeting.
    /// </summary>
    public enum Gender { Unknown, Male, Female }
}
