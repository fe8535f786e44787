/*
 * Menu item with no destination or parameters that adds an IsActive flag; every set raises a
 * change, even when the value is unchanged.
 */
#pragma warning disable CS1591

using Gandalf.ViewModels;

namespace Gandalf
{
    public class ActivityMenuItemViewModel : MenuItemViewModel
    {
        public ActivityMenuItemViewModel() : base(null, null)
        {
        }

        private bool isActive;
        public bool IsActive {
            get { return isActive; }
            set
            {
                isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }
    }
}
