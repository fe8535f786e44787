/*
 * Bindable row for a left/right pair of settings on a test page. Each side has button enabled and
 * selected flags, a current value and a list of choices, all raising change notification through
 * SetProperty. Name and the four commands are plain auto-properties that stay null until whoever
 * builds the row assigns them.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.TestPage
{
	public class HISettingItemViewModel: MvxViewModel
    {
		private bool _leftButtonEnabled;
		private bool _rightButtonEnabled;
		private bool _leftButtonSelected;
		private bool _rightButtonSelected;
		private string _leftSideValue;
		private string _rightSideValue;
		private IEnumerable<string> _leftSideValues;
		private IEnumerable<string> _rightSideValues;

        public string Name { get; set; }

		public bool LeftButtonEnabled
		{
			get => _leftButtonEnabled;
			set => SetProperty(ref _leftButtonEnabled, value);
		}

		public bool RightButtonEnabled
		{
			get => _rightButtonEnabled;
			set => SetProperty(ref _rightButtonEnabled, value);
		}

		public bool LeftButtonSelected
		{
			get => _leftButtonSelected;
			set => SetProperty(ref _leftButtonSelected, value);
		}

		public bool RightButtonSelected
		{
			get => _rightButtonSelected;
			set => SetProperty(ref _rightButtonSelected, value);
		}

		public string LeftSideValue
		{
			get => _leftSideValue;
			set => SetProperty(ref _leftSideValue, value);
		}

		public string RightSideValue
		{
			get => _rightSideValue;
			set => SetProperty(ref _rightSideValue, value);
		}

		public IEnumerable<string> LeftSideValues
		{
			get => _leftSideValues;
			set => SetProperty(ref _leftSideValues, value);
		}

		public IEnumerable<string> RightSideValues
		{
			get => _rightSideValues;
			set => SetProperty(ref _rightSideValues, value);
		}

		/// <summary>
		/// The button commands take no argument, while the spinner commands below receive the
		/// chosen string.
		/// </summary>
		public MvxCommand LeftButtonSelectCommand { get; set; }

		public MvxCommand RightButtonSelectCommand { get; set; }

		public MvxCommand<string> LeftSpinnerSelectCommand { get; set; }

		public MvxCommand<string> RightSpinnerSelectCommand { get; set; }

		/// <summary>
		/// True only when the list is non-null, the list is non-empty and a current value is set;
		/// for example, values ["a"] with LeftSideValue "" give false. Setters do not notify for
		/// these computed flags, so bindings see them only when they re-read them.
		/// </summary>
		public bool HasOptionsLeft => _leftSideValues != null && _leftSideValues.Any() && !string.IsNullOrEmpty(_leftSideValue);

		public bool HasOptionsRight => _rightSideValues != null && _rightSideValues.Any() && !string.IsNullOrEmpty(_rightSideValue);
	}
}
