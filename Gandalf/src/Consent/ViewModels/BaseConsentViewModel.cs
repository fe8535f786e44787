/*
 * Shared base for the consent wizard pages: it builds a hidden, light-styled wizard header whose
 * step count comes from the loaded flow state, and a light footer. Prepare(parameter) rebuilds the
 * header after the base has loaded the flow state, and keeps the header's existing buttons.
 * Cancelling closes the page that launched the flow and drops this page's references to the flow.
 */
using System;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Common.Extensions;
using Gandalf.Classes;
using Alignment = Gandalf.Alignment;

namespace Gandalf.Consent.ViewModels
{
#pragma warning disable SA1402
    public abstract class BaseConsentViewModel :
        ConsentPageViewModel<ConsentPageViewModelInitArguments, ConsentFlowManager, ConsentFlow>
    {
        private float _bottomLayoutGuideHeight;

        public event EventHandler EvaluateViewSize;

        public BaseConsentViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so bindings are
        /// notified each time.
        /// </summary>
        public float BottomLayoutGuideHeight
        {
            get => _bottomLayoutGuideHeight;
            set
            {
                _bottomLayoutGuideHeight = value;
                RaisePropertyChanged(() => BottomLayoutGuideHeight);
            }
        }

        public override void Prepare()
        {
            base.Prepare();

            Header = CreateHeader();
            Footer = FooterViewModelFactory.CreateFooter(ColorStyles.Light);
            // Header and WizardStatusViewModel are kept as the same instance, so later changes to
            // Header also reach WizardStatusViewModel.
            WizardStatusViewModel = Header;
        }

        public override void Prepare(ConsentPageViewModelInitArguments parameter)
        {
            base.Prepare(parameter);

            // The header is rebuilt after base.Prepare(parameter) because StateData, and with it
            // the step count, is only loaded there; the buttons Prepare() gave it are kept.
            var buttons = Header.ButtonList;
            Header = CreateHeader();
            foreach (var button in buttons) Header.ButtonList.Add(button);
            WizardStatusViewModel = Header;
        }

        private ConsentHeaderWizardViewModel CreateHeader()
        {
            // With no flow state or no consent loaded, the header gets zero steps; a flow whose
            // iterator reports 3 total steps gives a 3-step header.
            var maxSteps = 0;
            if (StateData != null && StateData.Consent != null)
            {
                maxSteps = StateData.Consent.Iterator.TotalSteps;
            }

            var viewModel = WizardStatusViewModelFactory.CreateConsent(maxSteps);
            viewModel.ShowView = false;
            viewModel.ColorStyle = ColorStyles.Light;
            viewModel.Title = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Title,
                Text = new StringsIds(LanguageStrings.ConsentPopupTitle)
            };
            viewModel.CurrentStep = 0;

            return viewModel;
        }

        public void EvaluateSize()
        {
            // Notifies EvaluateViewSize subscribers; with none attached, nothing happens.
            EvaluateViewSize?.Raise(this);
        }

        protected override async void CancelFlow()
        {
            // Because this is async void, callers return before the launcher is closed, and the
            // references below are cleared only after Close completes. Launcher is read before
            // StateData is nulled. With no flow state, the base cancellation runs instead.
            if (StateData != null)
            {
                await NavigationService.Close(StateData.Launcher);
                StateDataManager = null;
                StateData.Launcher = null;
                StateData = null;
            }
            else
            {
                base.CancelFlow();
            }
        }
    }
}
