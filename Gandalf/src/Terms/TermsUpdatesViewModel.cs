/*
 * Shows the recent terms updates HTML from the terms manager with both navigation bar actions
 * hidden; its primary button carries the accept caption and navigates on to TermsViewModel. The
 * title and primary button factories are overridden, so the texts and commands the base supplies
 * are replaced.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Gandalf.ViewModels;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Terms;
using Gandalf.Classes;

using CyveZo.App.Common.Logging;

namespace Gandalf.Terms
{
    public class TermsUpdatesViewModel : BaseStandardViewModel
    {
        #region fields

        private readonly ITermsManager _termsManager;

        /// <summary>
        /// A logger.
        /// </summary>
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<TermsUpdatesViewModel>();

        #endregion fields

        #region properties

        private HtmlViewModel _htmlText;

        /// <summary>
        /// Built on first access and cached, so the manager is asked for the updates HTML once per
        /// view model instance.
        /// </summary>
        public HtmlViewModel HtmlText => _htmlText ??= new HtmlViewModel { Text = _termsManager.GetTermsUpdatesAsHtml() };

        #endregion properties

        #region public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public TermsUpdatesViewModel(IMvxNavigationService navigationService, ITermsManager termsManager) : base(navigationService)
        {
            _termsManager = termsManager ?? throw new ArgumentNullException(nameof(termsManager));
        }

        /// <summary>
        /// Static helper so callers can open this screen with just a navigation service.
        /// </summary>
        public static Task<bool> Navigate(IMvxNavigationService navigationService)
        {
            return navigationService.Navigate<TermsUpdatesViewModel>();
        }

        /// <summary>
        /// Method called after the constructor.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            // With both actions hidden, the primary button is the only action this class sets up
            // for moving on.
            LeftNavigationBarActionVisible = false;
            RightNavigationBarActionVisible = false;
        }

        #endregion public methods

        #region nav bar overrides

        /// <summary>
        /// Discards the caller's text and passes the terms-of-use title string as both StringsIds
        /// arguments; only the font style is passed through.
        /// </summary>
        protected override LabelViewModel CreateNavigationBarTitle(StringsIds text, FontStyle fontStyle)
            => base.CreateNavigationBarTitle(
                new StringsIds(
                    Resources.Strings.EntryflowTitleTermsOfUse,
                    Resources.Strings.EntryflowTitleTermsOfUse
                ),
                fontStyle);

        /// <summary>
        /// Both parameters are ignored: the button always gets PrimaryButtonCommandAsync and the
        /// accept caption.
        /// </summary>
        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
            => base.CreatePrimaryButton(
                new MvxAsyncCommand(PrimaryButtonCommandAsync),
                new StringsIds(
                    Resources.Strings.EntryflowTCAcceptButton,
                    Resources.Strings.EntryflowTCAcceptButton
                ));

        private async Task PrimaryButtonCommandAsync()
        {
            // The accept-labelled button only navigates; nothing here records acceptance with the
            // terms manager.
            await TermsViewModel.Navigate(NavigationService);
        }

        #endregion nav bar overrides
    }
}
