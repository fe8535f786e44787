/*
 * Shows the introductory screen of the consent flow and starts that flow when the user taps Start.
 * CreateItems supplies a fixed, ordered list of page elements built by NewConsentIntro. Prepare
 * adds cancel buttons to the button list and the header, and a centered Start button to the
 * footer. StartConsent opens a new flow state, attaches the consent context held by the consent
 * manager, and navigates to ConsentDeclarationViewModel with the flow id and this view model's
 * State.
 */
using Gandalf.ViewModels;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Gandalf.Classes;
using Gandalf.Consent.States;
using CyveZo.App.Model.Consent;
using Gandalf.NavigationFlow;
using System;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.Consent.ViewModels
{
    /// <summary>
    /// View model for consent launch entry screen.
    /// </summary>
    [NavigationFlow(useWizardConfiguration: true)]
    public class ConsentLaunchViewModel : BaseConsentViewModel
    {
        public ConsentLaunchViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// The intro content is built synchronously; Task.FromResult only wraps the array to fit
        /// the asynchronous override.
        /// </summary>
        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            return await Task.FromResult(NewConsentIntro());
        }

        public override void Prepare()
        {
            base.Prepare();
            Buttons.Add(CreateCancelButton(Gandalf.Alignment.Right));
            Header.ButtonList.Add(CreateCancelButton(Gandalf.Alignment.Right));
            // The Start button is always enabled because its can-execute predicate returns true;
            // its label uses the light theme's toolbar action style.
            Footer.AddButton(CreateButton(new SimplePageButtonCommand(async m =>
                {
                    await StartConsent();
                }, m => true),
                CreateButtonLabel(new StringsIds("ConsentPopupToolbarItemStart"), SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight),
                null,
                ToolbarButtonType.Standard,
                Gandalf.Alignment.Center,
                Gandalf.Alignment.Left));
        }

        /// <summary>
        /// Start Consent flow.
        /// </summary>
        private async Task StartConsent()
        {
            // The consent context is read from the consent manager when the user taps Start, so it
            // carries whatever ConsentContextInstance was last assigned there, for example by
            // ConsentOverviewViewModel after it loads the user's consent.
            var state = StateDataManager.StartNewConsentFlow(this);
            state.Consent = _consentManager.ConsentContextInstance;

			// The declaration screen receives the new flow's id, which links it to the state
			// created above, plus this screen's State.
			var args = new ConsentPageViewModelInitArguments
			{
                FlowId = state.Id,
                State = this.State
            };
            await this.NavigationService.Navigate<ConsentDeclarationViewModel, ConsentPageViewModelInitArguments>(args);
        }

        private static PageElementViewModel[] NewConsentIntro()
        {
            // Array order is display order: a divider in the title background colour, two header
            // texts, a divider, the intro image, three texts, another divider and two closing
            // texts.
            return new PageElementViewModel[]
            {
                new DividerPageElementViewModel
                {
                    Height = 10,
                    IndentationLevel = -1,
                    BackgroundColor = ROS.Common.RosStylingHelper.MessageTitleBackgroundColor
                },
                MessagePageElementViewModel.CreateHeaderWithText(
                    new StringsIds("ConsentPopupCaptionHeader1")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(
                    new StringsIds("ConsentPopupCaption")),
                new DividerPageElementViewModel
                {
                    Height = 10,
                    IndentationLevel = -1,
                    BackgroundColor = ROS.Common.RosStylingHelper.MessageBackgroundColor

                },
                ImagePageElementViewModel.CreateWithImage("consent_intro", SharedThemeManager.LightTheme.Element, ViewContentMode.Center),
                MessagePageElementViewModel.CreateDefaultWithCenteredText(
                    new StringsIds("ConsentIntroCaptionHeader2")),
                MessagePageElementViewModel.CreateDefaultWithText(
                    new StringsIds("ConsentIntroCaptionHeader3")),
                MessagePageElementViewModel.CreateDefaultWithText(new StringsIds("ConsentIntroBody3")),
                new DividerPageElementViewModel
                {
                    Height = 10,
                    IndentationLevel = -1,
                    BackgroundColor = ROS.Common.RosStylingHelper.MessageBackgroundColor
                },
                MessagePageElementViewModel.CreateDefaultWithText(
                    new StringsIds("ConsentIntroCaptionHeader4")),
                MessagePageElementViewModel.CreateDefaultWithText(
                    new StringsIds("ConsentIntroBody4"))
            };
        }

    }
}
