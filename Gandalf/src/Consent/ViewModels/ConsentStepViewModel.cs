/*
 * Page that shows one consent step at a time as HTML, between a header wizard and a footer with
 * decline and accept buttons and a paginator. It listens to the context's Change event. On each
 * change it refreshes the header, the paginator position and the HTML from the current step, or it
 * cancels the flow once the Done state arrives. Accept submits Accepted at once. Decline submits
 * Declined, unless the step is required, in which case a confirmation dialog decides. Both buttons
 * are enabled only when scrolling is not needed or the view is at the bottom.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Common.Popup;
using CyveZo.App.Messages;
using CyveZo.App.Model;
using CyveZo.App.Model.ScreenPoints;
using CyveZo.App.Persistence;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.Common;
using CyveZo.XPlatform.Helpers;
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Threading.Tasks;
using CyveZo.App.Model.Consent;
using Gandalf.Consent.States;

namespace Gandalf.Consent.ViewModels
{
    [NavigationFlow(true)]
    public class ConsentStepViewModel : BaseConsentViewModel
    {
        private HtmlMessagePageElementViewModel _htmlMessage;
        public ConsentStepViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override void Prepare(ConsentPageViewModelInitArguments parameter)
        {
            // The commands are created before CreateFooter, so the footer buttons bind to them.
            base.Prepare(parameter);

            DeclineStepCommand = new MvxCommand(DeclineStep, CanDeclineStep);
            AcceptStepCommand = new MvxCommand(AcceptStep, CanAcceptStep);
            Header.ShowView = true;
            Header.ShowProgressBar = false;
            Footer = CreateFooter(StateData.Consent.Iterator.TotalSteps);
            WizardStatusViewModel = Header;

            _htmlMessage = HtmlMessagePageElementViewModel.CreateDefaultWithText(this, new StringsIds());

            StateData.Consent.Change += Consent_Change;
            // Called once directly, so the first step is shown without waiting for a state change.
            Consent_Change(this, StateData.Consent.ConsentState);
        }

        private void Consent_Change(object sender, IConsentState state)
        {
            // Each change sets both flags to true, so CanAcceptStep and CanDeclineStep report true
            // until the view updates the flags.
            IsScrollNecesarry = true; IsScrollAtBottom = true;

            // Matches the exact Done type and returns, so none of the step updates below run for
            // it.
            if (state.GetType() == typeof(Done))
            {
                CancelFlow();
                return;
            }

            (Header as ConsentHeaderWizardViewModel)
                .SetState(StateData.Consent.PreviousStep);
            (Header as ConsentHeaderWizardViewModel)
                .SetState(StateData.Consent.CurrentStep);
            // The paginator gets the total count and the zero-based index of the step that is now
            // current; the second of three checkboxes marks position 1.
            Footer.AddPaginator(
                StateData.Consent.Iterator.TotalSteps,
                StateData.Consent.CurrentStep.StepIndex);

            _htmlMessage.Message.Text = new StringsIds(UITestIDs.ConsentHtmlMessage, StateData.Consent.CurrentStep.ContentHtml);
        }

        protected IMvxCommand DeclineStepCommand { get; private set; }
        protected IMvxCommand AcceptStepCommand { get; private set; }

        /// <summary>
        /// The list holds a spacer divider and the single HTML element, whose text Consent_Change
        /// replaces for each step.
        /// </summary>
        protected override Task<PageElementViewModel[]> CreateItems()
        {
            return Task.FromResult(new PageElementViewModel[]
            {
                new DividerPageElementViewModel
                {
                    Height = 10,
                    IndentationLevel = -1,
                    BackgroundColor = RosStylingHelper.MessageBackgroundColor
                },
                _htmlMessage
            });
        }

        private FooterViewModel CreateFooter(int steps)
        {
            FooterViewModel footer = FooterViewModelFactory.CreateFooter(ColorStyles.Light);
            footer.AddButton(ConsentButtonViewModelFactory.Create(ConsentStepState.Declined, DeclineStepCommand));
            // The paginator starts at position 0 and is set to the real index on each state
            // change.
            footer.AddPaginator(steps, 0);
            footer.AddButton(ConsentButtonViewModelFactory.Create(ConsentStepState.Accepted, AcceptStepCommand));
            return footer;
        }

        private void AcceptStep()
        {
            StateData.Consent.SubmitStatusForCurrentStep(ConsentStepState.Accepted);
        }

        private bool CanAcceptStep()
        {
            // When scrolling is needed, accept stays disabled until the content is scrolled to the
            // bottom.
            return IsScrollNecesarry ? IsScrollAtBottom : true;
        }

        private void DeclineStep()
        {
            // A required step needs the user to confirm the decline in a dialog; an optional step
            // is declined at once.
            if (StateData.Consent.CurrentStep.IsRequired)
            {
                ShowDeclineUserDialog();
            }
            else
            {
                StateData.Consent.SubmitStatusForCurrentStep(ConsentStepState.Declined);
            }
        }

        private bool CanDeclineStep()
        {
            return IsScrollNecesarry ? IsScrollAtBottom : true;
        }

        private void ShowDeclineUserDialog()
        {
            // Starts as stay, so closing the dialog without the Yes command having run leaves the
            // step unanswered.
            bool stay = true;

            MvxCommand stayCommand = new MvxCommand(() => { stay = true; });
            MvxCommand confirmCommand = new MvxCommand(() => { stay = false; });

            Action<DialogViewModel> closeHandler =
                (dlg =>
                {
                    // Only the Yes command sets stay to false; after No, the close handler returns
                    // without submitting.
                    if (stay)
                        return;

                    StateData.Consent.SubmitStatusForCurrentStep(ConsentStepState.Declined);
                });

            var acceptedDialogButtons = new List<DialogButtonViewModel>
                    {
                        DialogViewModelInitArguments.CreateDefaultButton(
                            new StringsIds("ConsentPopupButtonNo"),
                            stayCommand),
                        DialogViewModelInitArguments.CreateDefaultButton(
                            new StringsIds("ConsentPopupButtonYes"),
                            confirmCommand)
                    };

            DialogViewModel.ShowDialog(
                new StringsIds("ConsentPopupTitleAgreeToDecline"),
                ShowDeclineMessage(),
                acceptedDialogButtons, completionHandler : closeHandler, uitestid: UITestIDs.DialogBoxConsentDecline);
        }

        /// <summary>
        /// Returns the same decline body text whatever the consent origin is.
        /// </summary>
        private StringsIds ShowDeclineMessage()
        {
            var origin = StateData.Consent.ConsentInfo.Origin;
            return new StringsIds("ConsentPopupBodyAgreeToDecline");
        }
    }
}
