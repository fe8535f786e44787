/*
 * Menu item whose icon follows whether its NudgeInformation has been shown: an unshown nudge gives
 * DeSelectedIcon, a shown one gives SelectedIcon. The ShownComplete event of the assigned item
 * makes bindings read Icon again.
 */
#pragma warning disable CS1591
using System;
using Gandalf.Nudging;
using Gandalf.ViewModels.Common;

namespace Gandalf
{
    public class MenuItemNudgeViewModel : MenuSimpleItemViewModel
    {
        public MenuItemNudgeViewModel(Type destinationViewModelType, object parameterValues = null) : base(destinationViewModelType, parameterValues)
        {
            // A check icon in a fixed colour marks the shown state, and the nudge dot for the
            // unshown state takes the light theme element colour.
            this.SelectedIcon = new IconViewModel
            {
                IconName = "icon_dot_check_selected_s",
                NormalColor = PelnoDor.FromHex("16AC2C")
            };

            this.DeSelectedIcon = new IconViewModel
            {
                IconName = "icon_dot_nudge_default_s",
                NormalColor = SharedThemeManager.LightTheme.Element
            };
        }

        private NudgeInformation item;

        public NudgeInformation NudingItem {
            get { return item; }
            set {
                item = value;
                // value must not be null, because the handler is attached to it at once; after
                // that, finishing the nudge swaps the bound icon.
                item.ShownComplete +=
                    (sender, e) =>
                    {
                        RaisePropertyChanged(() => this.Icon);
                    };
            }
        }

        /// <summary>
        /// Hides the inherited Icon, and reading it requires NudingItem to be set first.
        /// </summary>
        public IconViewModel Icon {
            get {

                if (!NudingItem.Shown)
                    return DeSelectedIcon;
                else
                    return SelectedIcon;
            }
        }

        private IconViewModel selectedIcon;

        public IconViewModel SelectedIcon {
            get { return selectedIcon; }
            set {
                selectedIcon = value;
                RaisePropertyChanged("SelectedIcon");
            }
        }

        private IconViewModel deSelectedIcon;

        public IconViewModel DeSelectedIcon {
            get { return deSelectedIcon; }
            set {
                deSelectedIcon = value;
                RaisePropertyChanged("DeSelectedIcon");
            }
        }
    }
}
