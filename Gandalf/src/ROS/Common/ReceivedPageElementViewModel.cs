/*
 * Holds a caption label, a text label and a background colour for one received element on a page.
 * Replacing any of the three raises a change notification through SetProperty. Both label styles
 * come from the light theme and are shared by every instance, so elements differ only in their
 * strings and colour.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS.Common
{
    public class ReceivedPageElementViewModel : PageElementViewModel
    {
        private static readonly FontStyle CaptionFontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft;
        private static readonly FontStyle TextFontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight;
        
        private LabelViewModel _caption;
        private LabelViewModel _text;
        private PelnoDor _backgroundColor;

        /// <summary>
        /// Null strings are passed to the labels as they are. Only a missing colour is replaced,
        /// using the ROS message header background colour.
        /// </summary>
        public ReceivedPageElementViewModel(StringsIds caption = null, StringsIds text = null, PelnoDor? backgroundColor = null)
        {
            Caption = new LabelViewModel { Text = caption, FontStyle = CaptionFontStyle };
            Text = new LabelViewModel { Text = text, FontStyle = TextFontStyle };
            BackgroundColor = backgroundColor ?? RosStylingHelper.MessageHeaderBackgroundColor;
        }

        public LabelViewModel Caption
        {
            get { return _caption; }
            set { this.SetProperty(ref _caption, value); }
        }

        public LabelViewModel Text
        {
            get { return _text; }
            set { this.SetProperty(ref _text, value); }
        }

        public PelnoDor BackgroundColor
        {
            get { return _backgroundColor; }
            set { this.SetProperty(ref _backgroundColor, value); }
        }
    }
}
