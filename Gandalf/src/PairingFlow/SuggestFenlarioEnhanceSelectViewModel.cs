/*
 * Error screen shown for SupportedBySuggestedApp that suggests another app. The primary button
 * opens that app when it is installed, or its store page when it is not. The secondary button
 * records that the user rejected the suggestion, clears the error and resumes pairing in this app
 * through the shared navigation events.
 */
using System;
using System.Threading.Tasks;
using static Gandalf.Brands.CommonCheckerJSON;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels.Errors;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.PairingFlow
{
    public class SuggestFenlarioEnhanceSelectViewModel : BasePairingFlowErrorViewModel
    {
        private readonly IFenlarioEnhanceSelectAppLauncher _appLauncher;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IPairingFlowHelperFunctions _pairingFlowHelperFunctions;

        /// <summary>
        /// Checked again on every read, so the title, the button text and the primary action all
        /// follow the install state at that moment.
        /// </summary>
        private bool IsAppInstalled => _appLauncher.CanOpenApp();

        public SuggestFenlarioEnhanceSelectViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager, IFenlarioEnhanceSelectAppLauncher appLauncher, IPersistenceManager persistenceManager, IPairingFlowHelperFunctions pairingFlowHelperFunctions)
            : base(navigationService, pairingFlowManager)
        {
            _appLauncher = appLauncher ?? throw new ArgumentNullException(nameof(appLauncher));
            _persistenceManager = persistenceManager;
            _pairingFlowHelperFunctions = pairingFlowHelperFunctions;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "fenlario_enhance_select_app";
            // The same install check chooses both the title and the primary button text, so the
            // two always match.
            Title.Text = new StringsIds(IsAppInstalled ? "AlertUseFenlarioEnhanceHeader" : "AlertDownloadFenlarioEnhanceHeader");
            Description.Text = new StringsIds("AlertDownloadFenlarioEnhanceBodyText");
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds(IsAppInstalled ? "AlertUseFenlarioEnhanceHeader" : "AlertDownloadFenlarioEnhanceHeader"));
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreateSecondaryButton(command, new StringsIds("KeepUsingThisApp"));
        }

        /// <summary>
        /// Neither branch navigates, so this screen stays open when the user returns.
        /// </summary>
        protected override Task DoPrimaryCommand()
        {
            if (IsAppInstalled)
            {
                _appLauncher.OpenApp();
            }
            else
            {
                _appLauncher.OpenStore();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Hides the secondary action and clears the error before continuing.
        /// </summary>
        protected override Task DoSecondaryCommand()
        {
            SecondaryActionVisible = false;
            RaiseErrorCleared();

            // The rejection persists only until the next StartAsync, which resets it.
            _persistenceManager.SuggestedAppRejected(true);

            // With MFi-paired aids, the manager checks whether they are connected and chooses the
            // next screen from that.
            if (_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings)
           
            {
                PairingFlowManager.FlowNavigationEvents.RaiseUserTappedContinueToUseHearingAidsPairedInMFiSettings();
            }
            else
            {
                // Runs before the event is raised, because the navigation that the event triggers
                // reads the owner's user data.
                PairingFlowManager.RestorePairingFlowUserDataSnapshot();

                 // same as restart hearing instruments
                 PairingFlowManager.FlowNavigationEvents.RaiseUserDidSelectHearingAidsFromScanResult();
            }

            return Task.CompletedTask;
        }
    }
}
