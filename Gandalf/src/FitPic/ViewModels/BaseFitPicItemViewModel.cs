/*
 * Adds two observable item collections, the full list and the selection, to the fit photo view
 * model base; only subclasses can replace them.
 */
using Gandalf.FitPic.Interfaces;
using MvvmCross.Navigation;
using System.Collections.ObjectModel;

namespace Gandalf.FitPic.ViewModels
{
    public abstract class BaseFitPicItemViewModel<TItemModel> : BaseFitPicViewModel where TItemModel : ItemModel
    {
        public ObservableCollection<TItemModel> Items { get; protected set; }

        public ObservableCollection<TItemModel> SelectedItems { get; protected set; }

        protected BaseFitPicItemViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager)
            : base(navigationService, fitPicManager)
        {
        }
    }
}
