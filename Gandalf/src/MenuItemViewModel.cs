/*
 * Menu item that can show a badge, with ShowBadge as the bindable inverse of the badge's Hidden
 * flag.
 */
#pragma warning disable CS1591
using System;
using Gandalf.ViewModels.UpdatesAndRequests;

namespace Gandalf
{
    public class MenuItemViewModel : MenuSimpleItemViewModel
    {
        public MenuItemViewModel(Type destinationViewModelType,
                                 object parameterValues = null) : base(destinationViewModelType, parameterValues)
        {
        }

        public MenuItemViewModel() : this(null)
        {
        }

        #region Public Properties

        private BadgeViewModel badge;
        public BadgeViewModel Badge {
            get { return badge; }
            set {
                // ShowBadge is raised again only when a different badge is assigned.
                if (SetProperty(ref badge, value))
                {
                    RaisePropertyChanged(nameof(ShowBadge));
                }
            }
        }

        public bool ShowBadge {
            // No badge reads as false; a badge shows only when Hidden is exactly false.
            get { return Badge?.Hidden == false; }
            set {
                // Acts only when a badge exists and visibility would change: with Hidden true,
                // setting ShowBadge to true sets Hidden to false.
                if (Badge != null && Badge.Hidden == value)
                {
                    Badge.Hidden = !value;
                    RaisePropertyChanged(nameof(ShowBadge));
                }
            }
        }

        #endregion
    }
}
