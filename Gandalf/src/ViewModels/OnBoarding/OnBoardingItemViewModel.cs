/*
 * Bindable model for one onboarding page: title, body, help image and help video, each raising a
 * change notification only when a different instance is assigned, plus fixed theme colors for its
 * text box and inner view.
 */
using System.Linq.Expressions;
using MvvmCross.ViewModels;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.OnBoarding;

public class OnBoardingItemViewModel : MvxViewModel
{
    /// <summary>
    /// These backing fields are public, so writing them directly skips the change notifications
    /// that the matching properties raise.
    /// </summary>
    public LabelViewModel title;
    public LabelViewModel body;
    public IconViewModel helpImage;
    public VideoViewModel helpVideo;
    public PelnoDor TextBoxBackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background2;

    public PelnoDor InnerViewBackgroundColor { get; set; } = SharedThemeManager.LightTheme.ElementDialog;

    public PelnoDor InnerViewBorderColor { get; set; } = SharedThemeManager.DarkTheme.Divider;


    public OnBoardingItemViewModel()
    {
    }

    public LabelViewModel Title
    {
        get => title;
        set
        {
            // Compares by reference, so assigning the same LabelViewModel instance again raises
            // nothing.
            if (value == title) return;

            title = value;
            RaisePropertyChanged(() => Title);
        }
    }

    public LabelViewModel Body
    {
        get => body;
        set
        {
            if (value == body) return;

            body = value;
            RaisePropertyChanged(() => Body);
        }
    }

    public IconViewModel HelpImage
    {
        get => helpImage;
        set
        {
            if (value == helpImage) return;
            helpImage = value;
            RaisePropertyChanged(() => HelpImage);
        }
    }

    public VideoViewModel HelpVideo
    {
        get => helpVideo;
        set
        {
            if (value == helpVideo) return;
            helpVideo = value;
            RaisePropertyChanged(() => HelpVideo);
        }
    }
}
