/*
 * Terms of use screen that gates acceptance behind reading. The primary button first scrolls the
 * HTML text to the bottom. Once IsScrolledToBottom or IsAllowedToAccept turns true, the checkbox
 * appears and the button becomes accept, disabled until the box is ticked. Tapping it then accepts
 * through the terms manager, while the back action declines or opens the updates screen. Accepting
 * and declining both close this view model. The checkbox is only created in Initialize, so setting
 * either property before then throws on the null AcceptCheckbox.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Terms;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels.Terms
{
    public class TermsViewModel : BaseStandardViewModel
    {
        protected static readonly ILogger         Logger = LogProvider.LogManager.GetLogger<TermsViewModel>();
        private              bool                 _isAllowedToAccept;
        private              bool                 _isScrolledToBottom;
        private readonly     ITermsManager        _termsManager;
        private readonly     ITracker             _tracker;
        private              CheckboxViewModel    _acceptCheckbox;
        private              HtmlViewModel        _htmlText;

        /// <summary>
        /// The view model cannot scroll the text itself, so raising this asks the bound view, which
        /// subscribes through ScrollToBottomInteraction.
        /// </summary>
        private readonly MvxInteraction _scrollToBottomInteraction = new MvxInteraction();

        public IMvxInteraction ScrollToBottomInteraction => _scrollToBottomInteraction;

        public TermsViewModel(IMvxNavigationService navigationService, ITermsManager termsManager, ITracker tracker)
            : base(navigationService)
        {
            _termsManager = termsManager ?? throw new ArgumentNullException(nameof(termsManager));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            LeftNavigationBarActionVisible = true;
            RightNavigationBarActionVisible = false;

            AcceptCheckbox = CreateAcceptTermsCheck();
        }

        /// <summary>
        /// The checkbox starts hidden and the primary button starts enabled, so the first tap only
        /// scrolls the text to the bottom.
        /// </summary>
        protected virtual CheckboxViewModel CreateAcceptTermsCheck()
        {
            var text            = new StringsIds("EntryflowTCAccept");
            // This command only keeps the button's enabled state in step with the tick; acceptance
            // happens in PrimaryActionClick.
            var command         = new MvxCommand(OnCheckboxClicked);
            var checkBox        = CheckboxViewModelFactory.CreateCheckbox(text, command, ColorStyles.Light);
            checkBox.Hidden     = true;
            PrimaryAction.Enabled = true;
            return checkBox;
        }
        
        protected override LabelViewModel CreateNavigationBarTitle(StringsIds text, FontStyle fontStyle)
        {
            // Ignores the passed text and always uses the terms of use title.
            return base.CreateNavigationBarTitle(new StringsIds("EntryflowTitleTermsOfUse"), fontStyle);
        }

        protected override async Task DoLeftNavigationBarCommand()
        {
            // When no updates must be shown, backing out counts as declining; otherwise the
            // updates screen opens and this view model is not closed.
            if (!_termsManager.MustShowUpdates())
            {
                await DeclineTermsAsync();
            }
            else
            {
                await TermsUpdatesViewModel.Navigate(NavigationService);
            }
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
        {
            // Ignores the base command and text: the button always runs PrimaryActionClick and
            // starts with the scroll label, which ShowCheckbox later swaps.
            return base.CreatePrimaryButton(new MvxCommand(PrimaryActionClick), new StringsIds("EntryflowTCScroll"));
        }
        
        public bool IsScrolledToBottom
        {
            get => _isScrolledToBottom;
            set
            {
                // SetProperty returns true only on a change, and the field starts false, so the
                // first change is to true. The Hidden check stops ShowCheckbox from running again,
                // which would disable the button after the user ticked the box.
                if (SetProperty(ref _isScrolledToBottom, value) && AcceptCheckbox.Hidden)
                {
                    ShowCheckbox(); 
                }
            }
        }

        public bool IsAllowedToAccept
        {
            get => _isAllowedToAccept;

            set
            {
                // Same rule as IsScrolledToBottom, so whichever of the two turns true first
                // reveals the checkbox.
                if (SetProperty(ref _isAllowedToAccept, value) && AcceptCheckbox.Hidden)
                {
                    ShowCheckbox();
                }
            }
        }

        /// <summary>
        /// The first tap, before the box is ticked, scrolls the text to the bottom and disables the
        /// button; a tap after ticking accepts.
        /// </summary>
        private void PrimaryActionClick()
        {
            if (AcceptCheckbox.IsChecked)
            {
                // The click handler is synchronous, so the accept task is started here and not
                // awaited.
                AcceptTermsAsync().FireAndForgetSafeAsync();
            }
            else
            {
                ScrollToBottom();
            }
        }

        private void OnCheckboxClicked()
        {
            // Unticking disables the button again, so accepting needs a ticked box.
            PrimaryAction.Enabled = AcceptCheckbox.IsChecked;
            // Enabled is changed on the existing button object, so the change is raised here for
            // bindings on PrimaryAction to re-read it.
            RaisePropertyChanged(() => PrimaryAction);
        }


        private void ScrollToBottom()
        {
            // The button stays disabled from here on, and ShowCheckbox keeps it so until the box
            // is ticked.
            PrimaryAction.Enabled = false;
            _scrollToBottomInteraction.Raise();
            RaisePropertyChanged(() => PrimaryAction);
        }

        public CheckboxViewModel AcceptCheckbox
        {
            get => _acceptCheckbox;
            private set => SetProperty(ref _acceptCheckbox, value);
        }

        /// <summary>
        /// Built on first read and cached, so GetTermsAsHtml runs at most once per view model.
        /// </summary>
        public HtmlViewModel HtmlText => _htmlText ?? (_htmlText = new HtmlViewModel
        {
            Text = _termsManager.GetTermsAsHtml()
        });


        public static async Task<bool> Navigate(IMvxNavigationService navigationService)
        {
            return await navigationService.Navigate<TermsViewModel>(null);
        }

        private void ShowCheckbox()
        {
            PrimaryAction.Label.Text = new StringsIds("EntryflowTCAcceptButton");
            PrimaryAction.Enabled    = false;
            AcceptCheckbox.Hidden    = false;
            RaisePropertyChanged(() => PrimaryAction);
        }

        private async Task DeclineTermsAsync()
        {
            _termsManager.DeclineTerms();
            _tracker.TermsAndConditionEvent().Close("Reason");
            await Finish();
        }

        private  async Task AcceptTermsAsync()
        {
            _termsManager.AcceptTerms();
            _tracker.TermsAndConditionEvent().EnterFrom("FromOnboarding");
            await Finish();
        }

        private async Task Finish()
        {
            await NavigationService.Close(this, System.Threading.CancellationToken.None);
        }
    }
}
