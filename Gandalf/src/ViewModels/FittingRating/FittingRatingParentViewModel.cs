/*
 * Hosts the fitting rating flow and owns its header and footer. The navigation manager's
 * ChoiceSelected event drives navigation: each event reshapes the header and footer for the next
 * page, records that page and navigates to it. The header close button asks for confirmation.
 * Confirming postpones the reminder, refreshes the rating in the background and closes. Footer
 * buttons on the thank-you page either close, offer a rollback, or start the problem-definition
 * flow. Prepare passes the caller to the manager before Start runs, and Dispose must run to detach
 * from the manager's event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Tracking;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.ROS.RSR;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using CyveZo.App.Tracking.Gandalf.Events;
using Microsoft.Maui.Devices;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Gandalf.ROS;
using Gandalf.Extensions;

namespace Gandalf.ViewModels.FittingRating
{
    public class FittingRatingParentViewModel : MvxViewModel<FittingRatingParentViewModel.Source>, IDisposable
    {
        private readonly IFittingRatingNavigationManager FittingRatingNavigationManager;
        private readonly IFittingRatingRepository FittingRatingRepository;
        private readonly IMvxNavigationService _navigationService;
        private readonly IGNPresenter _presenter;
        private Type _currentPage;
        /// <summary>
        /// Set in Prepare and copied to the navigation manager, which the upload step reads when it
        /// tracks a success.
        /// </summary>
        private string Caller;
        private readonly ITracker _tracker;

        public HeaderViewModel HeaderViewModel { get; private set; }

        public FooterViewModel FooterViewModel { get; private set; }

        public Type CurrentPage
        {
            get { return _currentPage; }
            set { SetProperty(ref _currentPage, value, nameof(CurrentPage)); }
        }
        public FittingRatingParentViewModel(IFittingRatingNavigationManager fittingRatingNavigationManager, IFittingRatingRepository fittingRatingRepository, ITracker tracker,IMvxNavigationService navigationService, IGNPresenter presenter)
        {
            FittingRatingNavigationManager = fittingRatingNavigationManager;
            FittingRatingRepository = fittingRatingRepository;
            _navigationService = navigationService;
            _presenter = presenter;
            // The subscription is removed only in Dispose. Until then the manager holds a
            // reference to this view model.
            FittingRatingNavigationManager.ChoiceSelected += UpdateHeaderAndFootterOnChoiceSelected;
            HeaderViewModel = HeaderViewModelFactory.CreateHeader(new StringsIds("FPRHeader"), ColorStyles.Light).AddCloseButton(ShowDialogClose);
            // This recolours the icon of the first header button, so it relies on AddCloseButton
            // having left the list non-empty.
            HeaderViewModel.ButtonList.FirstOrDefault().Icon.NormalColor = SharedThemeManager.LightTheme.Element;
            FooterViewModel = FooterViewModelFactory.CreateFooter(ColorStyles.Light);
            _tracker = tracker;
            Caller = null;
        }
        public override async void Start()
        {
            base.Start();
            // Yielding makes the rest of Start run as a continuation after Start has returned.
            // Because the method is async void, its exceptions cannot be observed by the caller.
            await System.Threading.Tasks.Task.Yield();

            // Only iOS advances to the first step here. UpdateCurrentPage exposes the same call
            // for other callers.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                FittingRatingNavigationManager.GoToNextState();
            }
            
            var manager = Mvx.IoCProvider.GetSingleton<IBadgeManager>();
            // The badge counter under the demo or the live key is reset to zero and persisted.
            manager.SetCount(0, DemoModeHelper.IsInDemoMode ? "RftRatingDemoCountKey" : "RftRatingPushCountKey");
            manager.Save();

            _tracker.NavigationEvent().NavigatedTo(ViewType.FittingRatingErrorUpload);
        }
        private async void UpdateHeaderAndFootterOnChoiceSelected(object sender, EventArgs e)
        {
            // The as cast gives null for any other EventArgs type, and the next line then throws.
            NavigationEventArgs args = e as NavigationEventArgs;
            // The header and footer are changed before CurrentPage is set and the navigation
            // awaited, so the new page appears with its buttons already in place.
            UpdateHeaderAndFooter(args.NextPage);
            CurrentPage = args.NextPage;
            await _navigationService.Navigate(args.NextPage);
        }

        private void UpdateHeaderAndFooter(Type currentPage)
        {
            // A thank-you page with a Happy rating, or the error page, swaps the header close for
            // a footer close. The uploading page only loses the header close. A non-Happy
            // thank-you page gets the No thanks and Start buttons. Any other page leaves the
            // header and footer unchanged.
            if ((currentPage == typeof(FittingRatingThankYouViewModel) && (FittingRatingNavigationManager.CurrentRating.Value == CyveZo.XPlatform.CloudCommonData.RFTRatingsValue.Happy)) || currentPage == typeof(FittingRatingErrorUploadViewModel))
            {
                RemoveHeaderCloseButton();
                AddFooterCloseButton();                             
            }
            else if (currentPage == typeof(FittingRatingUploadingViewModel))
            {
                RemoveHeaderCloseButton();
            }
            else if (ShouldShowRSRThanksVariant(currentPage))
            {
                RemoveHeaderCloseButton();
                AddFooterNoThanksElaborate();
            }
        }

        private void ShowDialogClose()
        {
            var callbackCommand = new MvxCommand(() =>
            {
                // The reminder update and the re-download run in the background. OnClose does not
                // wait for them.
                FittingRatingRepository.RemindAnotherTime().ContinueWith(_ => FittingRatingRepository.DownloadFittingRatingAsync());
                OnClose();

            });
            // The first button closes through callbackCommand. The bold button is given no command
            // here.
            var dialogBtns = new List<DialogButtonViewModel>()
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"), callbackCommand),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("FPRAbortAlertButtonLabelDontClose"))
            };

            DialogViewModel.ShowDialog(new StringsIds("FPRAbortAlertHeader"), new StringsIds("FPRAbortAlertBody"), dialogBtns, uitestid: UITestIDs.DialogBoxAreYouSure);
        }


        private async void OnClose()
        {
            // The manager state is reset before the view model closes, so the next run of the flow
            // starts fresh.
            FittingRatingNavigationManager.ResetState();
            await _navigationService.Close(this);
        }

        private void RemoveHeaderCloseButton()
        {
            var closeButton = FindHeaderCloseButton();

            if (closeButton != null)
            {
                // The button is disabled first and then removed from the header list.
                closeButton.Enabled = false;
                HeaderViewModel.ButtonList.Remove(closeButton);
            }
        }

        private ToolbarButtonViewModel FindHeaderCloseButton()
        {
            return HeaderViewModel.ButtonList
                .FirstOrDefault(x => x.ButtonType == ToolbarButtonType.Cancel);
        }

        private void AddFooterCloseButton()
        {
            // This guard stops a second page update from adding a duplicate close button. The
            // match is made by label text.
            if (DoesFooterContainCloseButton()) return;

            FooterViewModel.AddBoldButton(null, new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"), new MvxCommand(OnClose), Alignment.Center);
        }

        private void AddFooterNoThanksElaborate()
        {
            // There is no duplicate guard here: each call adds both buttons again.
            FooterViewModel.AddButton(string.Empty, new StringsIds("ConsentPopupButtonNoThanks"), new MvxCommand(CloseForThanksViewModel), Alignment.Left);
            FooterViewModel.AddBoldButton(null, new StringsIds("FPRButtonLabelStartRSR"), new MvxCommand(StartRSR), Alignment.Right);
        }

        private async void StartRSR()
        {
            // The rating is read before OnClose, which calls ResetState on the manager.
            var rating = FittingRatingNavigationManager.CurrentRating;
            // OnClose is async void and is not awaited, so closing this view and opening
            // DefineProblemViewModel overlap.
            OnClose();
            var src = new PageViewModelInitArguments { StartedFromFPR = true, ComparisonValue = rating.FittingComparison};           
            await _navigationService.Navigate<DefineProblemViewModel, PageViewModelInitArguments>(src);
        }
        
        private void CloseForThanksViewModel()
        {
            var rating = FittingRatingNavigationManager.CurrentRating;

            var rosDialogViewModel = new ROSDialogViewModel();
            // The rollback is offered in demo mode, or when the comparison is New and an Rfx is
            // available. Otherwise the flow just closes.
            if (DemoModeHelper.IsInDemoMode || (rating.FittingComparison == CyveZo.XPlatform.CloudCommonData.FittingComparisonValue.New && rosDialogViewModel.CheckIfAnyRfxAvailable()))
            {                              
                CloseAndDisplayOfferRollbackDialog();
            }
            else
            {
                OnClose();
            }
        }
        private void CloseAndDisplayOfferRollbackDialog()
        {
            // The wait is set up before OnClose so it can catch the screen change. ContinueWith is
            // given no options, so OfferRollback also runs when the 2000 ms token cancels the wait
            // or the wait faults.
            var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromMilliseconds(2000));
            _presenter.WaitForActiveScreenChange(cts.Token)
                .ContinueWith(t => new ROSDialogViewModel().OfferRollback());

            OnClose();
        }
        private bool DoesFooterContainCloseButton()
        {
            // This compares the label's displayed text with the resource string, so the button is
            // found by its text rather than by reference.
            return FooterViewModel.ButtonList.Any(x =>
                x.Label != null && x.Label.Text.Text == Resources.Strings.RemoteOptimizationRFXInstallationLabelCloseAfterInstall);
        }

        /// <summary>
        /// This is a public entry point for advancing the flow one step. The ChoiceSelected event
        /// reports the resulting page.
        /// </summary>
        public void UpdateCurrentPage()
        {
            FittingRatingNavigationManager.GoToNextState();
        }

        private bool ShouldShowRSRThanksVariant(Type currentPage)
        {
            // True for a thank-you page whose rating is anything other than Happy, including
            // NotSet.
            if (currentPage == typeof(FittingRatingThankYouViewModel) &&
                FittingRatingNavigationManager.CurrentRating.Value != CyveZo.XPlatform.CloudCommonData.RFTRatingsValue.Happy)
            {
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            FittingRatingNavigationManager.ChoiceSelected -= UpdateHeaderAndFootterOnChoiceSelected;
        }

        /// <summary>
        /// MvvmCross calls Prepare before Start, so the manager already knows the caller when the
        /// flow begins.
        /// </summary>
        public override void Prepare(Source parameter)
        {
            Caller = parameter.Caller;
            FittingRatingNavigationManager.Caller = this.Caller;
        }

        public class Source
        {
            public string Caller { get; set; }
        }
    }
}
