namespace GoogleMobileAds.Api
{
    #region Native
    /// <summary>
    /// Native ad type.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Native ad format with custom assets.
        /// </summary>
        CustomTemplate,
    }
    #endregion
}
