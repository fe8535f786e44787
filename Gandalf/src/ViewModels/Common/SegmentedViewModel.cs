/*
 * Holds the segments of a segmented control, the selected one and the control's look. Selection is
 * stored as an item; SelectedIndex is derived from its position in Items, and setting it picks an
 * item or clears the choice. Each real change of selection announces SelectedItem and
 * SelectedIndex, raises SelectedIndexChanged and runs the SelectionChanged command if it can
 * execute. The constructor copies the given segments, selects the first and sets dark-theme
 * defaults; CreateActiveClosed builds a two-segment control with a light background.
 */
using System;
using System.Collections.ObjectModel;
using Gandalf.Classes;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common
{
    public class SegmentedViewModel : MvxViewModel
    {
        public SegmentedViewModel(SegmentViewModel[] items = null)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    Items.Add(item);
                }
                // This selection happens before any handler or command can be attached, so only
                // the property notifications fire.
                if (Items.Count > 0)
                    SelectedItem = Items[0];
            }

            // Runs after selection and writes the fields directly, so these defaults raise no
            // notifications.
            InitializeProperties();
        }

        private SegmentViewModel _selected;
        public ObservableCollection<SegmentViewModel> Items { get; } = new ObservableCollection<SegmentViewModel>();
        
        public event EventHandler SelectedIndexChanged;

        private IMvxCommand _selectionChanged;
        public IMvxCommand SelectionChanged
        {
            get { return _selectionChanged; }
            set { SetProperty(ref _selectionChanged, value); }
        }
        

        public SegmentViewModel SelectedItem
        {
            get { return _selected; }
            set
            {
                // An equal value makes SetProperty return false, so reselecting the current item
                // triggers nothing below.
                if (SetProperty(ref _selected, value))
                {
                    RaisePropertyChanged(nameof(SelectedIndex));
                    SelectedIndexChanged?.Raise(this, EventArgs.Empty);
                    // The command runs after the event and is skipped when null or when CanExecute
                    // returns false.
                    if (_selectionChanged != null)
                    {
                        if (_selectionChanged.CanExecute())
                        {
                            _selectionChanged.Execute();
                        }
                    }
                }
            }
        }

        public int SelectedIndex
        {
            // Returns -1 both when nothing is selected and when the selected segment is no longer
            // in Items.
            get { return _selected == null ? -1 : Items.IndexOf(_selected); }
            set
            {
                // An index outside 0..Count-1, such as -1 or Count, clears the selection instead
                // of throwing; with two items, 1 selects the second and 2 selects none.
                if (value < Items.Count && value >= 0)
                    SelectedItem = Items[value];
                else
                    SelectedItem = null;
            }
        }

        private float _borderWidth;
        public float BorderWidth
        {
            get { return _borderWidth; }
            set { SetProperty(ref _borderWidth, value); }
        }

        private PelnoDor _tintColor;
        public PelnoDor TintColor
        {
            get { return _tintColor; }
            set { SetProperty(ref _tintColor, value); }
        }

        private PelnoDor _backColor;
        public PelnoDor BackColor
        {
            get { return _backColor; }
            set { SetProperty(ref _backColor, value); }
        }

        private FontStyle _fontStyle;
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { SetProperty(ref _fontStyle, value); }
        }
        
        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set { SetProperty(ref _visible, value); }
        }

        private bool _useArrow;
        public bool UseArrow
        {
            get { return _useArrow; }
            set { SetProperty(ref _useArrow, value); }
        }

        private void InitializeProperties()
        {
            var theme = SharedThemeManager.DarkTheme;

            _useArrow = true;
            _visible = true;
            _fontStyle = theme.FontStyles.TabActive;
            _tintColor = theme.Brand;
            _backColor = theme.Background;
            _borderWidth = 1;
        }


        public static SegmentedViewModel CreateActiveClosed(int selectedIndex = 0)
        {
            var vm =  new SegmentedViewModel(new SegmentViewModel[]
            {
                new SegmentViewModel(new StringsIds("RemoteOptimizationRFXButtonActive")),
                new SegmentViewModel(new StringsIds("RemoteOptimizationRFXButtonClosed"))
            });

            vm.BackColor = SharedThemeManager.LightTheme.Background;
            // With the default 0 the first segment is already selected, so nothing is raised; 1
            // moves the selection to the "Closed" segment.
            vm.SelectedIndex = selectedIndex;

            return vm;
        }
    }
}
