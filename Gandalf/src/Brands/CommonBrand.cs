namespace Gandalf.Brands
{
    /// <summary>
    /// Brand flags read from brand configuration; all default to false and the name to null.
    /// </summary>
    public class CommonBrand
    {
        public bool AIAssistantEnabled { get; set; }
        public bool TeleAudiologyEnabled { get; set; }
        public bool IsNPSEnabled  { get; set; }
        public bool RestartGuideIncludesInTheEarHearingAids { get; set; }
        public bool FitPicEnabled { get; set; }
        public bool IsAppDeprecated { get; set; }
        public string OptionalAppIsDeprecatedSpecializationName { get; set; }
        public bool Draneria { get; set; }

        /// <summary>
        /// The loaded brand configuration is the Draneria brand; false before it is loaded.
        /// </summary>
        public static bool IsDraneria => CommonCheckerJSON.CommonBrandData?.Draneria ?? false;
    }
}
