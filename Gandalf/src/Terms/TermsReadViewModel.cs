/*
 * Read-only terms-of-use page that logs a navigation tracking event when constructed and shows the
 * decoded, formatted terms HTML supplied by the terms manager.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Gandalf.Classes;
using Gandalf.ViewModels.Common;

using CyveZo.App.Tracking.Gandalf;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

using Resources;

namespace Gandalf.Terms
{
    public class TermsReadViewModel : HtmlPageViewModel
    {

        private readonly ITermsManager _termsManager;

        public TermsReadViewModel(
            IMvxNavigationService navigationService,
            ITermsManager termsManager)
            : base(
                navigationService,
                new StringsIds(
                    "EntryflowTitleTermsOfUse"
                ),
                new StringsIds(
                    "TermsAndConditionsBody",
                    StringsLegal.TermsAndConditionsBody
                ))
        {
            // Logged each time an instance is constructed.
            Tracker.NavigationEvent().NavigatedTo(ViewType.TermsOfUse);

            _termsManager = termsManager ?? throw new ArgumentNullException(nameof(termsManager));
        }

        /// <summary>
        /// Ignores the encoded body handed to the base constructor and returns the manager's
        /// decoded terms HTML instead.
        /// </summary>
        protected override string GenerateHtmlContent(string html64)
        {
            return _termsManager.GetTermsAsHtml().Text;
        }
    }
}
