/*
 * Concrete nudge dialog that registers its arguments through the base ShowDialog and then
 * navigates to itself with the returned Guid.
 */
using System;
using System.Collections.Generic;
using Gandalf.Nudging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingDialogViewModel : NudgingDialogBaseViewModel
    {
        #region Services
        private static readonly IMvxNavigationService _navigationService;
        private static readonly IMvxNavigationService NavigationService;
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once, on first use of the type, so the IoC container must already hold the
        /// navigation service; both fields end up referring to the same service.
        /// </summary>
        static NudgingDialogViewModel()
        {
            _navigationService = _navigationService ?? Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            NavigationService = _navigationService;
        }

        public NudgingDialogViewModel(IMvxMessenger messenger) : base(messenger)
        {

        }
        #endregion

        #region Methods
        public static void ShowNudgingDialog(NudgeInformation nudgeMessage, IEnumerable<NudgingDialogButtonViewModel> buttons, List<NudgeRectangle> nudgingRectangles)
        {
            // The list is converted to an array, so a null list throws here, and a non-null one
            // always replaces the default rectangles.
            var dialogId = ShowDialog(nudgeMessage, buttons,nudgingRectangles.ToArray());
            ShowDialog(dialogId);
        }

        /// <summary>
        /// Hides the base ShowDialog(Guid). Being async void, it returns to the caller before
        /// navigation finishes, and callers cannot await it or catch its exceptions.
        /// </summary>
        public new async static void ShowDialog(Guid id)
        {
            await NavigationService.Navigate<NudgingDialogViewModel, Guid>(id);
        }
        #endregion
    }
}
