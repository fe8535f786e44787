/*
 * First consent page: it shows a title picked from the consent state, above the consent body HTML
 * from the loaded flow, with cancel buttons and a Next footer button. Next navigates to
 * ConsentStepViewModel within the same flow. When the content needs scrolling, Next is enabled
 * only once the user has scrolled to the bottom.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ROS.Common;
using Gandalf.Classes;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.ViewModels
{
    public class ConsentDeclarationViewModel
        : BaseConsentViewModel
    {
        private StringsIds declarationHeader;
        private string declarationMessage;

        public ConsentDeclarationViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        public override void Prepare(ConsentPageViewModelInitArguments parameter)
        {
            base.Prepare(parameter);

            // Stale uses the renewal title, MustAcceptNewUpdate uses the expired title, and every
            // other state uses the default title.
            if (State == ConsentState.Stale)
            {
                declarationHeader = new StringsIds(LanguageStrings.ConsentExpiredRenewalTitleRenewal);
            }
            else if (State == ConsentState.MustAcceptNewUpdate)
            {
                declarationHeader = new StringsIds(LanguageStrings.ConsentExpiredRenewalTitleExpired);
            }
            else
            {
                declarationHeader = new StringsIds(LanguageStrings.ConsentDefaultTitle);
            }

            // Requires that base.Prepare found the flow for the passed FlowId and that the flow
            // holds consent info; otherwise this throws a NullReferenceException.
            declarationMessage = StateData.Consent.ConsentInfo.BodyHtml;

            // Two separate cancel buttons are created, one for the page button list and one for
            // the header, so each owns its own command.
            Buttons.Add(CreateCancelButton());
            Header.ButtonList.Add(CreateCancelButton());
            // Next button: its command runs NavigateToConsentStep, and its enabled state comes
            // from CanNavigateToConsentStep.
            Footer.ButtonList.Add(
                                  CreateButton(
                                               new SimplePageButtonCommand(
                                                                           async m => await NavigateToConsentStep(),
                                                                           m => CanNavigateToConsentStep(m)),
                                               CreateButtonLabel(
                                                                 new StringsIds(
                                                                                LanguageStrings.ConsentPopupToolbarItemNext),
                                                                 SharedThemeManager.LightTheme.FontStyles
                                                                                   .ToolbarItemActionActiveRight),
                                               null,
                                               ToolbarButtonType.Standard,
                                               Alignment.Center,
                                               Alignment.Left));

        }

        protected override Task<PageElementViewModel[]> CreateItems()
        {
            // On-screen order: a 20-unit title-coloured divider, the chosen header, a 10-unit
            // title divider, a 10-unit body-coloured spacer, then the body HTML.
            return Task.FromResult(new PageElementViewModel[]
            {
               new DividerPageElementViewModel { Height = 20, IndentationLevel = -1, BackgroundColor = RosStylingHelper.MessageTitleBackgroundColor },
               MessagePageElementViewModel.CreateHeaderWithText(
                    declarationHeader),
                new DividerPageElementViewModel{Height = 10, IndentationLevel = -1, BackgroundColor = RosStylingHelper.MessageTitleBackgroundColor},

                // Add some whitespace between the title and the text since this is such a simple-UI
                new DividerPageElementViewModel { Height = 10, IndentationLevel = -1, BackgroundColor = RosStylingHelper.MessageBackgroundColor },


                HtmlMessagePageElementViewModel.CreateDefaultWithText(
                    this,
                    new StringsIds(UITestIDs.DeclarationMessage, declarationMessage))
            });
        }

        private async Task NavigateToConsentStep()
        {
            // Only FlowId is passed, so the step page looks up the same flow state; Item and State
            // keep their defaults.
            await NavigationService.Navigate<ConsentStepViewModel, ConsentPageViewModelInitArguments>(
                                   CreateNextPageArgs());
        }

        private bool CanNavigateToConsentStep(PageViewModelBase viewmodel)
        {
            // Blocks only one case: the content needs scrolling and is not yet scrolled to the
            // end. Scroll needed and at bottom gives true; scroll needed and not at bottom gives
            // false; no scroll needed gives true.
            if (base.IsScrollNecesarry)
            {
                if (base.IsScrollAtBottom)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

    }
}
