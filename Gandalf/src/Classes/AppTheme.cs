namespace Gandalf.Classes
{
    /// <summary>
    /// Colors, font styles and element styles of the app
    /// </summary>
    public class AppTheme : IAppTheme
    {
        /// <summary>
        /// <inheritdoc cref="IAppTheme.TitleText"/>
        /// </summary>
        public PelnoDor TitleText { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Brand"/>
        /// </summary>
        public PelnoDor Brand { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.BrandAlternate"/>
        /// </summary>
        public PelnoDor BrandAlternate { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Alert"/>
        /// </summary>
        public PelnoDor Alert { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Element"/>
        /// </summary>
        public PelnoDor Element { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.ElementContrast"/>
        /// </summary>
        public PelnoDor ElementContrast { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Background"/>
        /// </summary>
        public PelnoDor Background { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Background2"/>
        /// </summary>
        public PelnoDor Background2 { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Background3"/>
        /// </summary>
        public PelnoDor Background3 { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Divider"/>
        /// </summary>
        public PelnoDor Divider { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.DividerSubtle"/>
        /// </summary>
        public PelnoDor DividerSubtle { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.SliderTrack"/>
        /// </summary>
        public PelnoDor SliderTrack { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.ElementDialog"/>
        /// </summary>
        public PelnoDor ElementDialog { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.BackgroundDialog"/>
        /// </summary>
        public PelnoDor BackgroundDialog { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.BackgroundDialog2"/>
        /// </summary>
        public PelnoDor BackgroundDialog2 { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.BackgroundDialog3"/>
        /// </summary>
        public PelnoDor BackgroundDialog3 { get; set; }
        
        /// <inheritdoc cref="IAppTheme.SliderStreamer"/>
        public PelnoDor SliderStreamer { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.Transparent"/>
        /// </summary>
        public PelnoDor Transparent { get; set; }

        /// <inheritdoc /> 
        public PelnoDor Success { get; set; }

        /// <inheritdoc />
        public PelnoDor Mellow { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.FontStyles"/>
        /// </summary>
        public IFontStyles FontStyles { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.PageStyle"/>
        /// </summary>
        public PageStyle PageStyle { get; set; }

        /// <summary>
        /// <inheritdoc cref="IAppTheme.ButtonStyle"/>
        /// </summary>
        public ButtonStyle ButtonStyle { get; set; }
    }
}
