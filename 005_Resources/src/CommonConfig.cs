namespace Resources
{
    /// <summary>
    /// The app's common configuration values, as strings, the form the app reads them in.
    /// Tracking is off: "1" or "1234" would switch it on.
    /// </summary>
    public static class CommonConfig
    {
        public static string FontName => "sans-serif";

        public static string IsTrackingEnabled => "0";

        public static string SoundsEnabled => "1";

        public static string MaxNumberOfFavorites => "20";

        public static string FavoriteNameMinLength => "1";

        public static string FavoriteNameMaxLength => "20";
    }
}
