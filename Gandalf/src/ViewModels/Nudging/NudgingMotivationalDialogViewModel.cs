/*
 * Motivational nudge dialog that registers its arguments through the base ShowDialog without
 * rectangles, then navigates to itself with the returned Guid.
 */
using System;
using System.Collections.Generic;
using Gandalf.Nudging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingMotivationalDialogViewModel : NudgingDialogBaseViewModel
    {
        #region Services
        private static readonly IMvxNavigationService _navigationService;
        private static readonly IMvxNavigationService NavigationService;
        #endregion

        #region Constructors
        /// <summary>
        /// Resolved once on first use of the type, so the navigation service must be registered
        /// before then.
        /// </summary>
        static NudgingMotivationalDialogViewModel()
        {
            _navigationService = _navigationService ?? Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            NavigationService = _navigationService;
        }

        public NudgingMotivationalDialogViewModel(IMvxMessenger messenger) : base(messenger)
        {

        }
        #endregion

        #region Methods
        public static void ShowMotivationalDialog(NudgeInformation nudgeMessage, IEnumerable<NudgingDialogButtonViewModel> buttons)
        {
            var dialogId = ShowDialog(nudgeMessage, buttons);
            ShowDialog(dialogId);
        }

        /// <summary>
        /// Hides the base ShowDialog(Guid). As async void, it returns before navigation completes,
        /// and callers cannot await it or catch its exceptions.
        /// </summary>
        public new async static void ShowDialog(Guid id)
        {
            await NavigationService.Navigate<NudgingMotivationalDialogViewModel, Guid>(id);
        }
        #endregion
    }
}
