/*
 * Holds one section of the menu: header and footer string ids plus the ordered item list that
 * MenuViewModel.HandleTap indexes by group and item position.
 */
#pragma warning disable CS1591
using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using Gandalf.Classes;

namespace Gandalf
{
    public class MenuItemGroupViewModel : MvxViewModel
    {
        #region Public Properties
        private StringsIds headerText;
        public StringsIds HeaderText {
            get { return headerText; }
            set {
                // The Equals check means that setting the same id raises nothing.
                if (!value.Equals(headerText)) {
                    headerText = value;
                    RaisePropertyChanged("HeaderText");
                }
            }
        }

        private StringsIds footerText;
        public StringsIds FooterText {
            get { return footerText; }
            set {
                if (!value.Equals(footerText)) {
                    footerText = value;
                    RaisePropertyChanged("FooterText");
                }
            }
        }

        private ObservableCollection<MenuSimpleItemViewModel> items = new ObservableCollection<MenuSimpleItemViewModel>();
        public ObservableCollection<MenuSimpleItemViewModel> Items {
            get => items;
            set {
                // Only a different collection instance raises Items; adds and removes inside the
                // current collection are reported by ObservableCollection itself.
                if (value != items) {
                    items = value;
                    RaisePropertyChanged("Items");
                }
            }
        }

        #endregion
    }
}
