namespace Gandalf.Consent
{
    /// <summary>
    /// Names of the icon images the consent pages show.
    /// </summary>
    public static class Icons
    {
        public const string IconArrowLeftCircleS = "icon_arrow_left_circle_s";
        public const string IconArrowRightCircleS = "icon_arrow_right_circle_s";
        public const string IconCloseM = "icon_close_m";
        public const string IconSpinnerMedium = "spinner_medium";
    }
}
