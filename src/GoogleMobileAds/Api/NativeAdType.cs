using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum of native ad types. Currently, only custom templates are supported.
    /// </summary>
    public enum NativeAdType { CustomTemplate }
}
