/*
 * Holds one help page's title, body, image and video for binding, with colours read from the
 * shared themes when the item is created.
 */
using Gandalf.ViewModels.Common;
using CyveZo.App.Model.Analytics;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.External;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Help
{
    public class HelpItemViewModel : MvxViewModel
    {
        /// <summary>
        /// Public fields: writing them directly skips the change notification raised by the
        /// matching properties.
        /// </summary>
        public LabelViewModel title;
        public LabelViewModel body;
        public IconViewModel helpImage;
        public VideoViewModel helpVideo;
        public PelnoDor TextBoxBackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background2;
        public PelnoDor InnerViewBackgroundColor { get; set; } = SharedThemeManager.LightTheme.ElementDialog;
        /// <summary>
        /// The border colour comes from the dark theme, while the other two come from the light
        /// theme.
        /// </summary>
        public PelnoDor InnerViewBorderColor { get; set; } = SharedThemeManager.DarkTheme.Divider;

        public HelpItemViewModel()
        {

        }
        public LabelViewModel Title
        {
            get => title;
            set
            {
                // Notification is raised only when a different value is assigned; setting the same
                // instance again does nothing. Body, HelpImage and HelpVideo follow the same
                // pattern.
                if (value != title)
                {
                    title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public LabelViewModel Body
        {
            get => body;
            set
            {
                if (value != body)
                {
                    body = value;
                    RaisePropertyChanged(() => Body);
                }
            }
        }

        public IconViewModel HelpImage
        {
            get => helpImage;
            set
            {
                if (value != helpImage)
                {
                    helpImage = value;
                    RaisePropertyChanged(() => HelpImage);
                }
            }
        }

        public VideoViewModel HelpVideo
        {
            get => helpVideo;
            set
            {
                if (value != helpVideo)
                {
                    helpVideo = value;
                    RaisePropertyChanged(() => HelpVideo);
                }
            }
        }
    }
}
