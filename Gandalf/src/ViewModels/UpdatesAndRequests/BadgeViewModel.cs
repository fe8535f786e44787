/*
 * Describes a small badge: a background color, an icon string, a label, and hidden and flashing
 * flags, each raising change notification when set. Static factories build themed variants. The
 * default interaction badge uses the theme's alert color and takes its text from a count, a string
 * or a StringsIds, with the first two funnelling into the StringsIds overload. The segment variant
 * swaps its fill and text colors according to its active flag.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.UpdatesAndRequests
{
    public class BadgeViewModel : MvxViewModel
    {
        /// <summary>
        /// These theme values are read once, when the type is first initialized, and shared by
        /// every badge the factories create.
        /// </summary>
        private static readonly PelnoDor InteractionBackgroundColor = SharedThemeManager.LightTheme.Alert;
        private static readonly FontStyle BadgeFontStyle = SharedThemeManager.LightTheme.FontStyles.Badge;
        private static readonly PelnoDor InteractionSegmentActiveBackgroundColor =
            SharedThemeManager.LightTheme.Background;

        private static readonly PelnoDor InteractionSegmentInactiveBackgroundColor =
            SharedThemeManager.LightTheme.BrandAlternate;

        private PelnoDor backgroundColor;
        private string icon;
        private LabelViewModel text;
        private bool hidden;
        private bool isFlashing;

        /// <summary>
        /// A badge built without a factory still gets a non-null, empty label in the badge font.
        /// </summary>
        public BadgeViewModel()
        {
            Text = new LabelViewModel
            {
                Text = new StringsIds(),
                FontStyle = BadgeFontStyle
            };
        }

        public static BadgeViewModel CreateDefaultInteraction(int count)
        {
            // Turns the count into text and pairs it with the UITestIDs.DefaultInteractionCount
            // identifier in a StringsIds.
            return CreateDefaultInteraction(new StringsIds(UITestIDs.DefaultInteractionCount, count.ToString()));
        }

        public static BadgeViewModel CreateDefaultInteraction(string text)
        {
            return CreateDefaultInteraction(new StringsIds(UITestIDs.DefaultInteractionString, text));
        }

        public static BadgeViewModel CreateDefaultInteraction(StringsIds text)
        {
            // The initializer replaces the empty label created by the constructor with one
            // carrying the given text.
            var result = new BadgeViewModel {BackgroundColor = InteractionBackgroundColor, Text = new LabelViewModel
            {
                Text = text, 
                FontStyle = BadgeFontStyle, 
            }};
            return result;
        }
        
        /// <summary>
        /// Active badges get the Background fill with BrandAlternate text, and inactive ones get
        /// the reverse, so the text always contrasts with the fill.
        /// </summary>
        public static BadgeViewModel CreateDefaultSegmentInteraction(StringsIds text, bool active)
        {
            FontStyle segmentFontStyle = BadgeFontStyle;
            segmentFontStyle.TextColor = active ? InteractionSegmentInactiveBackgroundColor : InteractionSegmentActiveBackgroundColor; 

            var result = new BadgeViewModel {BackgroundColor = active ? 
                    InteractionSegmentActiveBackgroundColor : InteractionSegmentInactiveBackgroundColor,
                Text = new LabelViewModel
                {
                    Text = text, 
                    FontStyle = segmentFontStyle, 
                }};
            return result;
        }

        public PelnoDor BackgroundColor
        {
            get => backgroundColor;
            set => SetProperty(ref backgroundColor, value);
        }

        public string Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }

        public bool Hidden
        {
            get => hidden;
            set => SetProperty(ref hidden, value);
        }
        
        public LabelViewModel Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public bool IsFlashing
        {
            get => isFlashing;
            set => SetProperty(ref isFlashing, value);
        }
    }
}
