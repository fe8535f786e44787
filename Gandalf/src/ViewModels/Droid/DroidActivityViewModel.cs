/*
 * Decides whether Android back or close navigation may proceed by looking for known toolbar icons
 * on the current page. CanGoBack looks for the back arrow in the header or wizard status list and
 * for the left-circle arrow in the footer. CanClose looks only for the close icon. A null page
 * allows both. Each check ends in FindButton, which matches an icon name against one button list.
 */
using System.Collections.Generic;
using System.Linq;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Droid
{
    public class DroidActivityViewModel : MvxViewModel
    {
        #region Public Methods

        /// <summary>
        /// Returns true when either a back arrow or a footer "previous" arrow is present.
        /// </summary>
        public bool CanGoBack(PageViewModelBase viewModel)
        {
            if (viewModel == null)
                return true;

            var containsBackOrCloseIcon = false;
            var containsPreviousIcon = false;

            if (viewModel.Header != null)
                containsBackOrCloseIcon = ContainsBackButton(viewModel.Header.ButtonList);

            // When a page has both a header and a wizard status, this result overwrites the
            // header's, so only the wizard status list decides the back-arrow case.
            if (viewModel.WizardStatusViewModel != null)
                containsBackOrCloseIcon = ContainsBackButton(viewModel.WizardStatusViewModel.ButtonList);

            if (viewModel.Footer != null)
                containsPreviousIcon = ContainsPreviousButton(viewModel.Footer.ButtonList);

            // A page with none of the three button sources returns false.
            return containsBackOrCloseIcon || containsPreviousIcon;
        }

        public bool CanClose(PageViewModelBase viewModel)
        {
            if (viewModel == null)
                return true;

            // If a header exists, its result is returned and the wizard status list is never
            // consulted, even when the header has no close icon.
            if (viewModel.Header != null)
                return ContainsCloseButton(viewModel.Header.ButtonList);

            return viewModel.WizardStatusViewModel != null &&
                   ContainsCloseButton(viewModel.WizardStatusViewModel.ButtonList);
        }

        #endregion

        #region Private Methods

        private bool ContainsCloseButton(IEnumerable<ToolbarButtonViewModel> buttonList)
        {
            return FindButton(buttonList, "icon_close_m") != null;
        }

        private bool ContainsBackButton(IEnumerable<ToolbarButtonViewModel> buttonList)
        {
            return FindButton(buttonList, "icon_arrow_back_m") != null;
        }

        private bool ContainsPreviousButton(IEnumerable<ToolbarButtonViewModel> buttonList)
        {
            return FindButton(buttonList, "icon_arrow_left_circle_s") != null;
        }

        /// <summary>
        /// Returns the first button whose icon has the given name, or null when none matches;
        /// buttonList itself must not be null.
        /// </summary>
        private ButtonViewModel FindButton(IEnumerable<ToolbarButtonViewModel> buttonList, string iconName)
        {
            // Buttons without an Icon are skipped rather than compared.
            return buttonList.FirstOrDefault(x => x.Icon != null && x.Icon.IconName == iconName);
        }

        #endregion
    }
}
