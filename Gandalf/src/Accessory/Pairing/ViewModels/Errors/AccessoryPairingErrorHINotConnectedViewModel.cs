/*
 * Error screen for accessory pairing while the hearing system is not connected. It watches for the
 * hearing system to become fully connected and shows progress during a 60 second wait. While the
 * view is visible, it listens for hearing system changes and for the try-again button of the
 * dialog above. A change triggers a connection check, and try-again restarts the timer. If the
 * system is fully connected, the error is reported as cleared and the disconnected flag is removed
 * from the error reporter. If the timer runs out first, a timeout event is raised on the flow
 * navigation events.
 */
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.ErrorDetection;
using Gandalf.Accessory.Pairing.ErrorDetection.EventArgs;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.Navigation.NavigationEvents;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using Resources;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using System;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Pairing.ViewModels.Errors;

public class AccessoryPairingErrorHINotConnectedViewModel : BaseAccessoryPairingErrorViewModel
{
    private readonly IHearingModel _hearingModel;
    private readonly TimeSpan _pairingTimeOut = TimeSpan.FromSeconds(60);

    public AccessoryPairingErrorHINotConnectedViewModel(IMvxNavigationService navigationService,IAccessoryPairingManager accessoryPairingManager,IHearingModel hearingModel,IDemoAccessoryManager demoAccessoryManager) : base(navigationService, accessoryPairingManager, demoAccessoryManager)
    {
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        // Fallback title used when there is neither a found device nor a parameter.
        string selectedAccessoryName = Strings.MorePairNewACC;

        // A device the manager has already found takes priority over the type given in the
        // parameter.
        if (_accessoryPairingManager.FoundDevice is not null)
        {
            selectedAccessoryName = _accessoryPairingManager.FoundDevice.Name;
        }
        else if (Parameter is not null)
        {
            switch (Parameter.ActualAccessoryType)
            {
                case AccessoryType.Mic:
                    selectedAccessoryName = Strings.AccPairMic4;
                    break;
                case AccessoryType.TV:
                // Any type other than Mic, TV included, falls through to the TV streamer name.
                default:
                    selectedAccessoryName = Strings.AccPairTVStreamer3;
                    break;
            }
        }

        // The name goes in as the second argument with a null first argument, as it is a display
        // name rather than one of the ids used elsewhere.
        NavigationBarTitleLabel.Text = new StringsIds(null, selectedAccessoryName);
        ImagePath = "accessory_fail";
        Title.Text = new StringsIds("ConnectivityMainTitle");
        Description.Text = new StringsIds("NotConnectedACCPairing");
        ActivityIndicator = new ActivityIndicatorViewModel(new StringsIds("GCConnecting0Header"));
    }
 
#region ----- IView -----
    public override void ViewAppearing()
    {
        base.ViewAppearing();

        // Subscribes before the timer starts, so the hearing system is checked and watched from
        // the moment the screen appears.
        Attach();

        StartTimer(_pairingTimeOut);
    }

    public override void ViewDisappearing()
    {
        base.ViewDisappearing();

        // Unsubscribing here stops a hidden screen from restarting its timer or clearing the
        // error.
        Detach();

        StopTimer();
    }
#endregion
#region ----- Private Methods -----
    private void Attach()
    {
        // Checking once before subscribing catches a system that was already connected, since the
        // change event would never fire for it.
        CheckIfErrorIsCleared();

        _accessoryPairingManager.FlowNavigationEvents.HearingInstrumentsNotConnectedDialog_TryAgain += FlowNavigationEvents_UserSelectedTryAgainHIsNotConnectedDialogOption;
        _hearingModel.HearingSystemChanged += HearingModel_HearingSystemChanged;
    }
    
    private void Detach()
    {
        _accessoryPairingManager.FlowNavigationEvents.HearingInstrumentsNotConnectedDialog_TryAgain -= FlowNavigationEvents_UserSelectedTryAgainHIsNotConnectedDialogOption;
        _hearingModel.HearingSystemChanged -= HearingModel_HearingSystemChanged;
    }
    
    private void FlowNavigationEvents_UserSelectedTryAgainHIsNotConnectedDialogOption(object sender, EventArgs e)
    {
        // Starts a fresh 60 second wait each time the user picks try again in the dialog.
        StartTimer(_pairingTimeOut);
    }
    
    private void HearingModel_HearingSystemChanged(object sender, HearingSystemChangedEventArgs e)
    {
        CheckIfErrorIsCleared();
    }
#endregion
#region ----- Error Methods -----
    protected override void StartTimer(TimeSpan time)
    {
        base.StartTimer(time);

        // The spinner shows only while the timer runs. Stopping or expiring clears it.
        IsProgressing = true;
    }
    
    protected override void StopTimer()
    {
        base.StopTimer();

        IsProgressing = false;
    }
    
    protected override void TimerExpired()
    {
        base.TimerExpired();
        IsProgressing = false;

        _accessoryPairingManager.FlowNavigationEvents.RaiseSearchForHearingInstrumentsTimedOut();
    }
    
    private void CheckIfErrorIsCleared()
    {
        if (_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
        {
            RaiseErrorCleared();
            return;
        }
    }
    
    protected override void OnErrorCleared()
    {
        base.OnErrorCleared();

        // Clears only the HIsDisconnected bit by masking with its complement. If ErrorFlags held
        // that bit plus others, the others stay set.
        _accessoryPairingManager.ErrorReporter.ErrorFlags &= ~(AccessoryPairingFlowErrorReporterFlags.HIsDisconnected);
    }
#endregion
}
