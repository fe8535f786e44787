/*
 * Runs a modal dialog for changing an accessory's Auracast broadcast code. The editor starts with
 * the code cached on the device, and OK is enabled only for a valid, changed value. Confirming
 * closes this dialog, asks again in a separate confirmation popup, then writes the code while a
 * spinner shows. After a successful write, the streamer bond is removed from the hearing
 * instruments, the removal is polled for, and a pairing flow starts for the same device. Any
 * failure shows an error dialog whose confirmation repeats the whole update; in demo mode only the
 * update message is published.
 */
using Gandalf.Accessory.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Settings;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using Gandalf.Cross.Events;
using Gandalf.Extensions;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;
using System;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Dialogs;

public class AccessoryAuracastPasswordDialogViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>
{
    private readonly IGNPresenter _presenter;
    private readonly IAccessorySettingsManager _flowManager;
    private readonly IMvxMessenger _messenger;
    private readonly IHearingModel _hearingModel;
    private readonly IAccessoryPairingManager _accessoryPairingManager;
    
    /// <summary>
    /// Broadcast code read from the device settings cache in Initialize, possibly null. A typed
    /// value equal to it keeps OK disabled and makes DoPrimaryCommand do nothing.
    /// </summary>
    private string _initialPassword;
    private string _password;
    private IAccessoryDevice _device;
    
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger<HearingSystem>();
    
    public AccessoryAuracastPasswordDialogViewModel(IMvxNavigationService navigationService, IGNPresenter presenter, IAccessoryManager accessoryManager, IAccessorySettingsManager flowManager, IMvxMessenger messenger, IHearingModel hearingModel, IAccessoryPairingManager accessoryPairingManager) : base(navigationService, accessoryManager)
    {
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        _flowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
        _messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));

        // Registers itself as the flow's current modal, so CloseCommand, which closes the current
        // modal, targets this dialog.
        _flowManager.FlowNavigationManager.RegisterModalViewModelAsCurrent(this);
    }

    public EditorViewModel Editor { get; set; }
    public float EditorHeight => 36;
    public float EditorMarginSide => 14.5f;
    public float EditorMarginTop => 15;
    public float EditorMarginBottom => 20;

    public override async Task Initialize()
    {
        await base.Initialize();
        Title.Text = new StringsIds("ACCSettingsAuracastPW");
        MessageVisible = false;
        // Device is set by Prepare, which has to run before Initialize. The null-conditional steps
        // leave the editor empty when the device or its settings cache is absent.
        var indeviceCachedBroadcastCode =  AccessoryManager.GetDevice(Device.UUID)?.SettingsCache?.BroadcastCode;
        _initialPassword = indeviceCachedBroadcastCode;
        Editor = new EditorViewModel
        {
            InnerText = indeviceCachedBroadcastCode,
            MaxByteLength = AccessorySettingsConfiguration.BroadcastCodeMaxByteLength,
            IsSingleLine = true
        };
        PrimaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.ConsentPopupButtonOK));
        // Starts disabled; only the Password setter turns it on.
        PrimaryAction.Enabled = false;
        SecondaryActionVisible = true;
        SecondaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.ConsentMenuToolbarItemBack));
    }

    public override void Prepare(AccessorySettingsFlowParameter parameter)
    {
        base.Prepare();
        Device = parameter.Device;
    }

    public string Password
    {
        get => _password;
        set
        {
            if (_password != value)
            {
                // OK is enabled only when the value is not blank, its UTF-8 size reaches the
                // minimum byte length, and it differs from the cached code. Size is counted in
                // bytes, not characters: if the minimum were 8, "abcdefg" (7 bytes) would stay
                // disabled while "abcdefé" (8 bytes, since é takes 2) would enable it.
                PrimaryAction.Enabled = !string.IsNullOrWhiteSpace(value) &&
                                        Encoding.UTF8.GetByteCount(value) >= AccessorySettingsConfiguration.BroadcastCodeMinByteLength &&
                                        _initialPassword != value;
                RaisePropertyChanged(() => PrimaryAction);
                SetProperty(ref _password, value);
            }
        }
    }

    public IAccessoryDevice Device
    {
        get => _device;
        set => SetProperty(ref _device, value);
    }
    
    protected override async Task DoPrimaryCommand()
    {
        // Nothing happens when the value is unchanged. This dialog is closed before the
        // confirmation popup opens, so declining the confirmation leaves neither dialog on screen.
        if (_initialPassword != Password)
        {
            await CloseCommand();
            if(await GetDialogPopupResult<ConfirmAuracastPasswordChangeViewModel>())
            {
                var spinnerPopup = new SpinnerPopup(NavigationService, new StringsIds(nameof(Resources.Strings.SpinnerWaitingACC)));
                await UpdatePassword(spinnerPopup);
            }
        }
    }

    /// <summary>
    /// Builds the popup through the IoC container, navigates to it, then reads its last result. A
    /// view model that does not implement IDialogNavigationResultViewModel counts as declined.
    /// </summary>
    private async Task<bool> GetDialogPopupResult<TDialogViewModel>()
        where TDialogViewModel : class, IMvxViewModel
    {
        var dialogPopupViewModel = Mvx.IoCProvider.IoCConstruct<TDialogViewModel>();
        await NavigationService.Navigate(dialogPopupViewModel);
        return dialogPopupViewModel is IDialogNavigationResultViewModel d && await d.GetLastNavigationResult();
    }

    private async Task UpdatePassword(SpinnerPopup spinnerPopup)
    {
        await spinnerPopup.Show();
        // Lets the presenter finish the screen change caused by showing the spinner before any
        // device work starts.
        await _presenter.WaitForActiveScreenChange();

        if (DemoModeHelper.IsInDemoMode)
        {
            await Task.Delay(TimeSpan.FromSeconds(1.5));
            await UpdatePasswordDemoAccessoryDevice();
            await spinnerPopup.Close();
            return;
        }

        bool success = false;
        try
        {
            // The write is attempted only when the hearing system is fully connected; otherwise
            // success stays false and the error path runs. Success needs the call to go through,
            // the device to report the setting updated, and the bonded streamer to be removed.
            // These are checked in that order with short-circuiting, so bond removal is skipped
            // when the write fails.
            if (_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
            {
                var (callSuccessful, broadCastCodeUpdateSucceeded) = await AccessoryManager.GetDevice(Device.UUID).SetBroadcastCode(Editor.InnerText);
                logger.Trace("SetBroadcastCode result - callSuccessful: {0} settings updated: {1}", callSuccessful, broadCastCodeUpdateSucceeded);
                success = callSuccessful && broadCastCodeUpdateSucceeded && await MagicPairingHelper.RemoveBondedStreamerOnHearingInstruments(_hearingModel, Device);
            }
        }
        catch (Exception e)
        {
            logger.Error(e, "Failed to set broadcast code and re-pair accessory");            
            success = false;
        }
        
        if (success)
        {
            _messenger.Publish(new AuracastPasswordUpdatedMessage(this, Editor.InnerText));
            
            // The bond removal counts only once a read confirms it. The settings flow is then
            // stopped without awaiting, the spinner closes, and the pairing flow for this device
            // starts.
            if (await GetMagicPairingRemovedConfirmation())
            {
                _messenger.Publish(new AuracastPasswordUpdatedMessage(this, Editor.InnerText));
                _flowManager.Stop().FireAndForgetSafeAsync();
                await spinnerPopup.Close();
                await _accessoryPairingManager.Start(Device);
                _accessoryPairingManager.FlowNavigationEvents.RaisePairingMobilePhoneWithAccessorySucceeded();
            }
            else
            {                
                await ShowErrorAndRetry(spinnerPopup);
            }
        }
        else
        {
            await ShowErrorAndRetry(spinnerPopup);
        }
    }

    private async Task<bool> GetMagicPairingRemovedConfirmation()
    {
        // Polls at most four times, waiting one second before each read, so confirmation takes
        // roughly one to four seconds plus read time. A failed read or one still reporting pairing
        // moves on to the next try; after the fourth try, false is returned.
        var maxIterations = 4;
        var delayTimespan = TimeSpan.FromSeconds(1);
        for (var i = 1; i < maxIterations + 1; i++)
        {
            await Task.Delay(delayTimespan);
            var (readCallSuccessful, isPaired) = await MagicPairingHelper.IsAccessoryMagicPaired(_device, _hearingModel.CurrentHearingSystem);
            if (readCallSuccessful && !isPaired)
            {
                logger.Trace("Iteration number: {0} magic pairing removal between HI's and ACC confirmed", i);
                return true;
            }

            logger.Trace("Iteration number: {0} magic pairing removal between Hi's and ACC not successful", i);
        }

        return false;
    }

    /// <summary>
    /// Closes the spinner before showing the error dialog. Confirming runs the full update again
    /// with the same spinner and editor text, including the device write; declining ends here.
    /// </summary>
    private async Task ShowErrorAndRetry(SpinnerPopup spinnerPopup)
    {
        await spinnerPopup.Close();
        await _presenter.WaitForActiveScreenChange();
        if (await GetDialogPopupResult<AccessorySettingsErrorDialogViewModel>())
        {
            await _presenter.WaitForActiveScreenChange();
            await UpdatePassword(spinnerPopup);
        }
    }

    /// <summary>
    /// Demo path: this 1.5 s wait comes on top of the one in UpdatePassword, so about three seconds
    /// pass before the message is published with the editor text.
    /// </summary>
    private async Task UpdatePasswordDemoAccessoryDevice()
    {

        await Task.Delay(1500);
        var message = new AuracastPasswordUpdatedMessage(this, Editor.InnerText);
        _messenger.Publish(message);
    }

    protected override Task DoSecondaryCommand()
    {
        return CloseCommand();
    }

    private Task CloseCommand()
    {
        // Closes whatever modal the flow has registered as current, which is this dialog after the
        // constructor's registration.
        return _flowManager.FlowNavigationManager?.CloseCurrentModalViewModelAsync();
    }
}
