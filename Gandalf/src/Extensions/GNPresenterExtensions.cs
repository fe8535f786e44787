/*
 * Waits on the presenter by polling its current view model every 100 ms, either until a main
 * screen is shown or until the shown view model changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.ViewModels;
using MvvmCross.ViewModels;

namespace Gandalf.Extensions
{
    public static class GNPresenterExtensions
    {
        /// <summary>
        /// Exact type matches only; subclasses of these five view models do not count as main
        /// screens.
        /// </summary>
        private static IEnumerable<Type> MainScreenViewModels
        {
            get
            {
                yield return typeof(MainViewModel);
                yield return typeof(HomeViewModel);
                yield return typeof(ConnectivityViewModel);
                yield return typeof(PersonalViewModel);
                yield return typeof(MoreViewModel);
            }
        }

        /// <summary>
        /// With no view model shown, Contains(null) returns false.
        /// </summary>
        public static bool IsMainScreenActive(this IGNPresenter presenter) =>
            MainScreenViewModels.Contains(presenter.CurrentShownViewModel?.GetType());

        public static async Task WaitForMainScreen(this IGNPresenter presenter, CancellationToken cancellationToken = default)
        {
            await WaitFor(cancellationToken, presenter.IsMainScreenActive);
        }

        public static async Task WaitForActiveScreenChange(this IGNPresenter presenter, CancellationToken cancellationToken = default)
        {
            // Captured before waiting; the wait ends as soon as the shown view model is a
            // different reference.
            var vm = presenter.CurrentShownViewModel;
            await WaitFor(cancellationToken, condition: () => vm != presenter.CurrentShownViewModel);
        }

        private static async Task WaitFor(CancellationToken cancellationToken, Func<bool> condition)
        {
            // Cancellation ends the loop without throwing, so the task completes normally even if
            // the condition never held. Task.Delay is not given the token, so a cancel can take up
            // to 100 ms to be noticed.
            while (!cancellationToken.IsCancellationRequested && !condition())
            {
                await Task.Delay(100);
            }
        }
    }
}
