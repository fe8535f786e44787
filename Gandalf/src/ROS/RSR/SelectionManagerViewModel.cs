/*
 * Abstract RSR page base that keeps a SelectionManager in step with the page elements. Each
 * element that is set up is tracked, each element torn down is untracked, and the manager is
 * disposed when the view finishes. AllowMultiSelect reads and writes the manager's setting
 * directly, starting from the constructor's arguments.
 */
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using Gandalf.ViewModels.Common.Validation;
using Gandalf.Managers;
using Gandalf.ROS.Common;

namespace Gandalf.ROS.RSR
{
    public abstract class SelectionManagerViewModel<TParameter> : RsrPageViewModel<TParameter>
		where TParameter : class, new()
	{
        protected SelectionManagerViewModel(IMvxNavigationService navigationService)
            : base (navigationService)
        {
			SelectionManager = new SelectionManager(this, false);
        }

        public bool AllowMultiSelect
        {
            get
            {
                return SelectionManager.AllowMultiSelect;
            }
            set
            {
                SelectionManager.AllowMultiSelect = value;
            }
        }

        protected SelectionManager SelectionManager { get; private set; }

        protected override void SetupElement(PageElementViewModel child)
        {
            base.SetupElement(child);
            // The as cast passes null for elements that are not choice elements.
            SelectionManager.Track(child as ChoicePageElementViewModel);
        }

        protected override bool TearDownElement(PageElementViewModel child)
        {
            bool r = base.TearDownElement(child);
            // Untracks after the base teardown and returns the base result unchanged.
            SelectionManager.UnTrack(child as ChoicePageElementViewModel);
            return r;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // Disposal happens only when the view is finishing. A view destroyed without finishing
            // keeps its manager. The null check stops a second finishing call from disposing
            // twice.
            if (viewFinishing)
            {
                if (SelectionManager != null)
                {
                    SelectionManager.Dispose();
                    SelectionManager = null;
                }
            }
        }
     
    }
}
