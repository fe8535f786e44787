/*
 * Consent detail page that shows a single HTML block: either the consent body or one checkbox's
 * content, chosen by the item index passed in. The consent info is fetched once through the shared
 * consent manager and cached on it. Any failure replaces the content with an error caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ROS.Common;
using Gandalf.Classes;
using CyveZo.App.Model.Consent;
using System.Net;

namespace Gandalf.Consent.ViewModels
{
    public class ConsentDetailsViewModel
        : BaseConsentViewModel
    {
        int _goToItem = 0;

        public ConsentDetailsViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }

        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            List<PageElementViewModel> elements = new List<PageElementViewModel>();
            try
            {

                // Fetches and caches the consent context only when none exists, so later detail
                // pages reuse it without another request.
                if (_consentManager.ConsentContextInstance == null)
                {

                    ConsentInfo consentInfo = await _consentManager.GetUserConsentAsync();
                    _consentManager.ConsentContextInstance = new States.ConsentContext(consentInfo);

                }

                    string htmlText;
                    // GoToItem 0 selects the body; n selects checkbox n - 1, so 2 shows the second
                    // checkbox. An index past the end throws and lands in the generic catch. Null
                    // content becomes an empty string.
                    if (GoToItem == 0)
                    {
                        htmlText = _consentManager.ConsentContextInstance.ConsentInfo.BodyHtml;
                    }
                    else
                    {
                        htmlText = _consentManager.ConsentContextInstance.ConsentInfo.Checkboxes.ElementAt(GoToItem - 1).ContentHtml ?? "";

                    }

                elements.Add(HtmlMessagePageElementViewModel.CreateDefaultWithText(this, new StringsIds(UITestIDs.FinalHtmlString,htmlText)));
            }
            catch (WebException)
            {
                // Network failures show the no-cloud message; any other exception shows the
                // service-down message.
                elements.Clear();
                elements.Add(
                        MessagePageElementViewModel.CreateCaptionHeaderWithText(
                            new StringsIds(LanguageStrings.ConsentOverviewCaptionErrorMsgNoCloud)));
            }
            catch (Exception)
            {
                elements.Clear();
                elements.Add(MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds(LanguageStrings.ConsentPopupBodyErrorMsgServiceDown1)));
            }

            return await Task.FromResult(elements.ToArray());
        }

        public override void Prepare(ConsentPageViewModelInitArguments args)
        {
            base.Prepare(args);

            Header.AddBackButton(this);
            Footer.ShowView = false;
            // Item 0 from default arguments selects the consent body.
            GoToItem = args.Item;
        }

        public int GoToItem
        {
            get => _goToItem;
            set => SetProperty(ref _goToItem, value);
        }
    }
}
