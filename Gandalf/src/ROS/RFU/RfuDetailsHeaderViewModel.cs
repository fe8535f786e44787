/*
 * A page element that heads the RFU details. It holds a bold centred caption, a centred message, a
 * tinted icon and a bordered install button, all built in the constructor. It also has a command
 * that opens CheckRFUDownloadViewModel.
 */
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.CyveZoResources;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.HI;

namespace Gandalf.ROS.RFU;

public class RfuDetailsHeaderViewModel : PageElementViewModel
{
    private readonly IMvxNavigationService _navigationService;

    private LabelViewModel _captionModel;
    private LabelViewModel _textModel;
    private IconViewModel _iconModel;
    private ButtonViewModel _installButton;
    public IMvxCommand ShowRFUPackageValidationCommand { get;  }

    private const string DefaultIconName = "menu_firmupdate_s";

    /// <summary>
    /// Every argument is optional. Null caption or text go straight to the label factory, and the
    /// icon falls back to DefaultIconName.
    /// </summary>
    public RfuDetailsHeaderViewModel(StringsIds caption = null, StringsIds text = null, string imageName = DefaultIconName)
    {
        // The navigation service is resolved from the IoC container, because this element is built
        // with only display arguments.
        _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        Caption = CreateCaptionHeader(caption);
        Text = CreateMessageLabel(text);
        Icon = imageName.CreateTintedIcon();
        // Only the button's look and label are set here; no command is attached to it in this
        // class.
        InstallButton = ButtonViewModelFactory.CreateBorderedButton(string.Empty, new StringsIds("RemoteOptimizationRFUUpdateButtonInstall"));

        ShowRFUPackageValidationCommand = new MvxCommand(CheckRFUDownload);
    }

    /// <summary>
    /// Async void, so the MvxCommand returns at once, and an exception from Navigate is not
    /// observed by the caller.
    /// </summary>
    private async void CheckRFUDownload()
    {
        await _navigationService.Navigate<CheckRFUDownloadViewModel>();
    }

    private LabelViewModel CreateMessageLabel(StringsIds text)
    {
        return text.CreateMessageLabel().CenterAligned();
    }

    private LabelViewModel CreateCaptionHeader(StringsIds caption)
    {
        // The caption is the message label with bold weight added, so caption and text differ only
        // in weight.
        return caption.CreateMessageLabel().CenterAligned().Weighted(FontStyle.FontWeightBold);
    }

    public LabelViewModel Caption
    {
        get => _captionModel;
        set => SetProperty(ref _captionModel, value);
    }

    public LabelViewModel Text
    {
        get => _textModel;
        set => SetProperty(ref _textModel, value);
    }

    public IconViewModel Icon
    {
        get => _iconModel;
        set => SetProperty(ref _iconModel, value);
    }

    public ButtonViewModel InstallButton
    {
        get => _installButton;
        set => SetProperty(ref _installButton, value);
    }
}
