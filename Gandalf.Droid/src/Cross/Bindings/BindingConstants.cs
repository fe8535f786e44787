namespace Gandalf.Droid.Cross.Bindings
{
    /// <summary>
    /// Binding constants.
    /// </summary>
    public static class BindingConstants
    {
        /// <summary>
        /// Binding name for a view's background color; like the other constants, the string must
        /// match the registered custom binding name.
        /// </summary>
        public const string BackgroundColor = "BackgroundColor";

        /// <summary>
        /// Field to bind visibility - see Android Visibility.  Constants:
        /// Visible, 
        /// Invisible,
        /// Collapsed
        /// </summary>
        public const string Visibility = "Visibility";

        /// <summary>
        /// Field for 'true'/'false' visibility with a collapsing checkbox.
        /// </summary>
        public const string Visible = "Visible";
        /// <summary>
        /// Field for 'true'/'false' visibility without collapsing behavior.
        /// </summary>
        public const string GNVisible = "GNVisible";

        /// <summary>
        /// Field to bind tint - for Checkboxes, ImageViews etc.
        /// </summary>
        public const string Tint = "Tint";

        /// <summary>
        /// Field to bind drawable tint.
        /// </summary>
        public const string DrawableTint = "DrawableTint";

        /// <summary>
        /// Field to bind image source (for example ImageView ResourceId).
        /// </summary>
        public const string ImageSrc = "ImageSrc";

        /// <summary>
        /// Field to bind image source to a blurred (previously downloaded) image.
        /// </summary>
        public const string ImageBlurredSrc = "ImageBlurredSrc";

        /// <summary>
        /// Field to bind card background color (see ColorStateList constructor for details).
        /// </summary>
        public const string CardBackgroundColor = "CardBackgroundColor";

        /// <summary>
        /// Field to bind the font weight of the text (ie TextView.SetTypeface(Normal | Bold | Italic | BoldItalic))
        /// </summary>
        public const string FontStyle = "FontStyle";

        /// <summary>
        /// Field to bind command to Clicked binding (ie LinkOrText.Click)
        /// </summary>
        public const string Click = "Click";

        /// <summary>
        /// Field to bind control disabled/enabled state.
        /// </summary>
        public const string Enabled = "Enabled";

        /// <summary>
        /// Field to bind Text color (for containers with TextViews / EditTexts).
        /// </summary>
        public const string TextColor = "TextColor";

        /// <summary>
        /// Field to bind video texture source.
        /// </summary>
        public const string VideoViewTexture_Source = "VideoViewTextureSrc";

        /// <summary>
        /// Generic field to bind ContentDescriptionProperty
        /// </summary>
        public const string View_TestIdentifier = "TestIdentifier";

        /// <summary>
        /// Generic field to bind ProgressBar IndeterminateTintColor parameter
        /// </summary>
        public const string ProgressBar_IndeterminateTint = "ProgressBarIndeterminateTint";

        /// <summary>
        /// BINDING FIELD - the Query of a SearchView.
        /// </summary>
        public const string SearchViewQuery = "Query";
    }
}
