/*
 * Page element that wraps a ready-check list and blocks navigation until every check in it is OK.
 * Each OkStateChanged from the list is forwarded as a blocks-navigation change, so the owning page
 * re-evaluates its blockers.
 */
using System;
using CyveZo.App.Common.Extensions;


namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Defines a page element that represents a ReadyCheck (typically to decide if a procedure can proceed or not).
    /// </summary>
    public class ReadyCheckListPageElementViewModel : PageElementViewModel
    {
        /// <summary>
        /// The argument is dereferenced at once to subscribe, so it must not be null.
        /// </summary>
        public ReadyCheckListPageElementViewModel(ReadyCheckListViewModel ErrorreadyCheck)
        {
            this.ErrorReadyCheck = ErrorreadyCheck;
            this.ErrorReadyCheck.OkStateChanged += ReadyCheck_OkStateChanged;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            this.ErrorReadyCheck.OkStateChanged -= ReadyCheck_OkStateChanged;
            this.ErrorReadyCheck.OkStateChanged += ReadyCheck_OkStateChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            this.ErrorReadyCheck.OkStateChanged -= ReadyCheck_OkStateChanged;
        }

        private void ReadyCheck_OkStateChanged(object sender, EventArgs e)
        {
            this.OnBlocksNavigationChanged();
        }

        /// <summary>
        /// Derived from the check list and never stored, so assignments are ignored.
        /// </summary>
        public override bool BlocksNavigation { get { return this.ErrorReadyCheck == null || !this.ErrorReadyCheck.IsAllOk; } set { } }

        /// <summary>
        /// Returns the current ReadyCheck.
        /// </summary>
        public ReadyCheckListViewModel ErrorReadyCheck { get; private set; }
    }
}
