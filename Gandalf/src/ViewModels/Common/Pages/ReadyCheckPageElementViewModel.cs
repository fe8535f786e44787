using System;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Defines a page element that represents a ReadyCheck (typically to decide if a procedure can proceed or not).
    /// </summary>
    public class ReadyCheckPageElementViewModel : PageElementViewModel
    {
        /// <summary>
        /// A null ready check is replaced with a default instance, so ReadyCheck is never null
        /// here.
        /// </summary>
        public ReadyCheckPageElementViewModel(ReadyCheckViewModel readyCheck)
        {
            this.ReadyCheck = readyCheck ?? new ReadyCheckViewModel();
            ReadyCheck.OkStateChanged += ReadyCheck_OkStateChanged;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            ReadyCheck.OkStateChanged -= ReadyCheck_OkStateChanged;
            ReadyCheck.OkStateChanged += ReadyCheck_OkStateChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            ReadyCheck.OkStateChanged -= ReadyCheck_OkStateChanged;
        }

        private void ReadyCheck_OkStateChanged(object sender, EventArgs e)
        {
            OnBlocksNavigationChanged();
        }

        /// <summary>
        /// Navigation is blocked until IsAllOk is true. Assigning to BlocksNavigation has no
        /// effect.
        /// </summary>
        public override bool BlocksNavigation { get { return ReadyCheck == null || !ReadyCheck.IsAllOk; } set { } }
            

        /// <summary>
        /// Returns the current ReadyCheck (uses default behavior if not set).
        /// </summary>
        public ReadyCheckViewModel ReadyCheck { get; private set; }
    }
}
