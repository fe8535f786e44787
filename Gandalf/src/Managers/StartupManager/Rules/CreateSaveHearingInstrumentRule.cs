/*
 * Runs as a startup rule that has the user create a hearing instrument once pairing and the
 * welcome screen are done and no hearing instrument profile exists yet. IsMatchAsync allows it
 * only when those hold and the VoIP manager is not bound. ExecuteAsync blocks upward entry-flow
 * navigation and shows the create screen. It then either saves the instrument to the connected
 * hearing system through SaveHearingInstrument or, when not connected, creates the profile in the
 * model only, and finally unblocks navigation. SaveHearingInstrument turns a failed command result
 * into a CommandFailedException whose text depends on why it failed.
 */
using System.Threading.Tasks;
using Gandalf.Classes.Navigation;
using Gandalf.EntryFlow;
using Gandalf.EntryFlow.Interfaces;
using Gandalf.Extensions;
using Gandalf.Localization;
using Gandalf.Managers.CommandInformation;
using Gandalf.Managers.VoipManager;
using Gandalf.Repository.Interfaces;
using Gandalf.ViewModels;
using Gandalf.ViewModels.BleDevice;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using Gandalf.Brands;
using IBleManager = CyveZo.App.BLE.IBLEManager;
using LocalizedStrings = Gandalf.Classes.StringsIds;

namespace Gandalf.Managers.StartupManager.Rules
{
	public class CreateSaveHearingInstrumentRule : RuleAsync
	{
		private readonly IEntryFlowManager _entryFlowManager;
		private readonly IHearingModel _hearingModel;
		private readonly IHearingSystemSettingsRepository _hearingSystemSettingsRepository;
		private readonly INavigationManager _navigationManager;
		private readonly IGNPresenter _presenter;
		private readonly IBleManager _bleManager;
		private readonly CommandManager _commandManager;
		private readonly IMvxNavigationService _navigationService;
		private readonly IVoipManager _voipManager;
		public CreateSaveHearingInstrumentRule(
			IEntryFlowManager entryFlowManager,
			IHearingModel hearingModel,
			IHearingSystemSettingsRepository hearingSystemSettingsRepository,
			INavigationManager navigationManager,
			IGNPresenter presenter,
			IBleManager bleManager,
			CommandManager commandManager,
			IMvxNavigationService navigationService,
			IVoipManager voipManager
			)
		{
			_entryFlowManager = entryFlowManager;
			_hearingModel = hearingModel;
			_hearingSystemSettingsRepository = hearingSystemSettingsRepository;
			_navigationManager = navigationManager ;
			_presenter = presenter;
			_bleManager = bleManager;
			_commandManager = commandManager;
			_navigationService = navigationService;
			_voipManager = voipManager;
		}

		public override bool ShowInDemoMode => false;
		public override bool ShowInEntryFlow => true;

        /// <summary>
        /// Matches only when all three hold: no profile, both module pointers passed, and no bound
        /// VoIP session; a null profile during a bound call still yields false.
        /// </summary>
        public override Task<bool> IsMatchAsync()
		{
			bool hearingInstrumentProfileIsNull = _hearingModel.HearingInstrumentProfile == null;

			//Show after pairing, but below 'WelcomeFlow'
			bool pairingAndWelcomeFlowPassed =
				_entryFlowManager.HasPassedModulePointer(typeof(PairingFlow.PairingFlowManager)) &&
				_entryFlowManager.HasPassedModulePointer(typeof(ViewModels.Welcome.CyvezoWelcomeViewModel));

			return Task.FromResult(
				hearingInstrumentProfileIsNull &&
				pairingAndWelcomeFlowPassed &&
				!_voipManager.IsBound
			);
		}


		public override async Task<bool> ExecuteAsync()
		{
			// The flag is raised first and lowered only after the create screen, the save and the
			// brand-specific screen have all finished, so the user cannot step back up the entry
			// flow while the instrument is being set up.
			_entryFlowManager.PreventUpwardNavigation = true;

			// Awaited before any save, so saving or local creation starts only once this
			// navigation task completes; false is the parameter handed to that view model.
			await new NavigationManager(_presenter).Navigate<CreateHearingInstrumentViewModel, bool, CreateHearingInstrumentResult>(false);

			// Picks the path by the connection state of the live hearing system: connected sends
			// the save command, otherwise only the model's local profile is created.
			if (_bleManager.Connected.For(_hearingModel.LiveHearingSystem).Value)
			{
				// SaveHearingInstrument is passed as a delegate, so TryUntilSuccess decides when
				// and how often it runs; the generic error string id goes alongside it.
				await ActionExtensions.TryUntilSuccess(
					() => this.SaveHearingInstrument(),
					LocalizedStrings.DialogGenericError
				);
			}
			else
			{
				_hearingModel.CreateHearingInstrumentProfile();
			}

			// Only the Draneria brand gets the extra assistant connectivity screen, still inside
			// the window where upward navigation is blocked.
			if(CommonBrand.IsDraneria)
			{
				await _navigationService.Navigate<AssistantConnectivityViewModel>();
			}

			_entryFlowManager.PreventUpwardNavigation = false;

			// Reports true once the steps above finish without throwing.
			return true;
		}

		private async Task SaveHearingInstrument()
		{
			CreateHearingInstrumentResult result;
			result = await _commandManager.SendCommand(new SaveHearingInstrumentCommand());

			// A failed result is turned into an exception rather than a return value, which is how
			// it reaches TryUntilSuccess; an unknown hearing aid gets the not-supported text,
			// every other failure the generic error text.
			if (!result.IsSuccess)
			{
				LocalizedStrings retryText = result.IsHearingAidUnknown
						? LocalizedStrings.HearingInstrumentNotSupported
						: LocalizedStrings.DialogGenericError;

				throw new CommandFailedException(retryText);
			}
		}
	}
}
