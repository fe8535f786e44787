/*
 * One selectable option on a choice screen, bound through MvvmCross property notifications: it
 * holds an icon, a label, a click command and a category value of type T. When its selection
 * changes, it swaps the icon between the two names given at construction.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.FittingRating
{
	public class ChoiceViewModel<T> : MvxViewModel
	{
		private IconViewModel _icon;
		private LabelViewModel _label;
		private MvxCommand _clickCommand;
		private bool _isSelected;

		public IconViewModel Icon { get { return _icon; } set { SetProperty(ref _icon, value); } }
		public LabelViewModel Label { get { return _label; } set { SetProperty(ref _label, value); } }

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// SetProperty returns true only when the value really changed, so setting the same
				// value again leaves the icon alone; a null Icon is skipped.
				if (SetProperty(ref _isSelected, value) && Icon != null)
				{
					Icon.IconName = _isSelected ? SelectedIcon : DefaultIcon;
					Icon.Selected = true;
				}
			}
		}
		public MvxCommand ClickCommand { get { return _clickCommand; } set { SetProperty(ref _clickCommand, value); } }

		public string DefaultIcon { get; }
		public string SelectedIcon { get; }

		public T CategoryEnum { get; set; }
		public ChoiceViewModel(string defaultIcon, string selectedIcon)
		{
			DefaultIcon = defaultIcon;
			SelectedIcon = selectedIcon;
		}
	}
}
