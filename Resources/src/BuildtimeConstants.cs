/*
 * Compile-time string constants giving a scheme, host and path prefix for Android data.
 */
namespace Resources {
    public static class BuildtimeConstants {
        /// <summary>
        /// Const values are copied into assemblies that use them, so those must be rebuilt after
        /// changes.
        /// </summary>
        public const string AndroidDataScheme = "obrenixcfg";
        public const string AndroidDataHost = "dk.galrolia.gandalf.bt.config";
        public const string AndroidDataPathPrefix = "/configuration";
    }
}
