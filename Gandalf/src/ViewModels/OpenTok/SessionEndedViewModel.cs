/*
 * Shows the success page after a live-assistance session, with a single Close button. On
 * construction it registers itself in the TA state manager under the voip manager's
 * BasicInfoViewModelId. Prepare looks up the entry for the passed Id to find the
 * LiveAssistanceViewModel that owns the session. OnClose removes this page's entry, tells that
 * view model to close, navigates away from it, and closes this page too only when CloseThis is
 * set.
 */
using System;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.Managers.VoipManager;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.OpenTok;

public class SessionEndedViewModel : BasicInfoPageViewModel
{
    public FooterViewModel FooterViewModel { get; private set; }

    private TAInitArguments InitArguments;
    private LiveAssistanceViewModel _liveSupportViewModel;
    public bool CloseThis { get; set; }
    private readonly IVoipManager _voipCallManager;
    private readonly IMvxNavigationService _navigationService;
    private readonly TAStateManager _tAStateManager;

    public SessionEndedViewModel(IVoipManager voipManager, IMvxNavigationService navigationService, TAStateManager tAStateManager)
    {
        _voipCallManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
        _tAStateManager = tAStateManager ?? throw new ArgumentNullException(nameof(tAStateManager));
        _navigationService = navigationService;

        Image = new IconViewModel
        {
            IconName = "con_middle_person_check",
            NormalColor = SharedThemeManager.LightTheme.Success
        };

        Title = new LabelViewModel
        {
            Text = new StringsIds("LiveAssistanceSuccessTitle"),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.Title
        };

        FooterViewModel = FooterViewModelFactory.CreateFooter(ColorStyles.Light);

        FooterViewModel.AddBoldButton(null, new StringsIds("ToolbarItemClose"),
            new MvxCommand(OnClose), Alignment.Center, Alignment.Left);

        _tAStateManager.StartNew(_voipCallManager.BasicInfoViewModelId).ViewModel = this;
    }

    public override void Prepare(TAInitArguments parameter)
    {
        var singleton = MvvmCross.Mvx.IoCProvider.GetSingleton<TAStateManager>();
        InitArguments = singleton[parameter.Id];
        // The cast yields null when the stored ViewModel is not a LiveAssistanceViewModel; OnClose
        // uses it without a check, so Prepare must find one.
        _liveSupportViewModel = InitArguments.ViewModel as LiveAssistanceViewModel;
    }

    public override async void OnClose()
    {
        // The entry is removed before the awaits, so the registration made in the constructor is
        // released as soon as Close is pressed.
        _tAStateManager.Remove(_voipCallManager.BasicInfoViewModelId);
        _liveSupportViewModel.LiveSupportVMClose(false);
        await _navigationService.Close(_liveSupportViewModel);
        if (CloseThis)
        {
            await _navigationService.Close(this);
        }
    }
}
