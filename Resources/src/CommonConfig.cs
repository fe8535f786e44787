/*
 * Reads the app's shared settings from the embedded resource "Resources.CommonConfig" in this
 * class's assembly, through one ResourceManager created on first use and then reused. All members
 * are static. Every value, whether a count, a length, a font name or a flag, comes back as a
 * string that callers must parse themselves.
 */
namespace Resources {
    /// <summary>
    ///   The app's common settings, read by key from the CommonConfig table (CommonConfig.resx).
    /// </summary>
    public class CommonConfig {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal CommonConfig() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Resources.CommonConfig", typeof(CommonConfig).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Each read looks the name up again for the current UI culture, falling back to the
        /// neutral table; a name missing from the table gives null.
        /// </summary>
        public static string FavoriteNameMaxLength => ResourceManager.GetString("FavoriteNameMaxLength");
        
        public static string FavoriteNameMinLength => ResourceManager.GetString("FavoriteNameMinLength");
        
        public static string FontName => ResourceManager.GetString("FontName");
        
        public static string IsTrackingEnabled => ResourceManager.GetString("IsTrackingEnabled");
        
        public static string MaxNumberOfFavorites => ResourceManager.GetString("MaxNumberOfFavorites");
        
        public static string SoundsEnabled => ResourceManager.GetString("SoundsEnabled");
    }
}
