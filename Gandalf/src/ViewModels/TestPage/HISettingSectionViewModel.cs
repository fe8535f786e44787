/*
 * Named group of test-page setting rows, held in an observable list for binding.
 */
using System.Collections.ObjectModel;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.TestPage
{
	public class HISettingSectionViewModel: MvxViewModel
    {
        public string Name { get; set; }

        public ObservableCollection<HISettingItemViewModel> Settings { get; set; }
	}
}
