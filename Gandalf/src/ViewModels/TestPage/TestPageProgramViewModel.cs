/*
 * Bindable state for one program entry on a test page with a left and a right side. Each side has
 * a name, an availability flag and a selected flag, and ToggleAvailable is shared by both sides.
 * Every state property raises change notification through SetProperty when its value changes.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.TestPage
{
	public class TestPageProgramViewModel : MvxViewModel
	{
		private string _nameLeft;
		private string _nameRight;
		private bool _toggleAvailable;
		private bool _availableLeft;
		private bool _availableRight;
		private bool _selectedLeft;
		private bool _selectedRight;

		public string NameLeft
		{
			get => _nameLeft;
			set => SetProperty(ref _nameLeft, value);
		}

		public string NameRight
		{
			get => _nameRight;
			set => SetProperty(ref _nameRight, value);
		}

		public bool ToggleAvailable
		{
			get => _toggleAvailable;
			set => SetProperty(ref _toggleAvailable, value);
		}

		public bool AvailableLeft
		{
			get => _availableLeft;
			set => SetProperty(ref _availableLeft, value);
		}

		public bool AvailableRight
		{
			get => _availableRight;
			set => SetProperty(ref _availableRight, value);
		}

		public bool SelectedLeft
		{
			get => _selectedLeft;
			set => SetProperty(ref _selectedLeft, value);
		}

		public bool SelectedRight
		{
			get => _selectedRight;
			set => SetProperty(ref _selectedRight, value);
		}

		/// <summary>
		/// The commands are plain settable properties with no notification; they stay null until
		/// the creator assigns them.
		/// </summary>
		public MvxCommand LeftButtonSelectedCommand { get; set; }

		public MvxCommand RightButtonSelectedCommand { get; set; }

		public MvxCommand AvailableToggleCommand { get; set; }
	}
}
