/*
 * Checkbox state whose icon name is derived from IsChecked and falls back to built-in names when
 * none are set. A tap runs a wrapper command that toggles IsChecked before it runs the command the
 * caller assigned.
 */
using System;
using MvvmCross.Commands;

namespace Gandalf.ViewModels.Common
{
    public class CheckboxViewModel : UISelectorViewModel
    {
        private string _checkedIcon;

        private string _uncheckedIcon;

        private bool _isChecked;

        private IMvxCommand _click;

        public LabelViewModel Label { get; set; }

        public PelnoDor DividerBackgroundColor => SharedThemeManager.LightTheme.Divider;

        /// <summary>
        /// Changing IsChecked raises a change for this derived name, which is what makes a bound
        /// image swap.
        /// </summary>
        public String Icon => IsChecked ? CheckedIcon : UncheckedIcon;

        public String CheckedIcon
        {
            // On first read the default name is stored in the field, so later reads return the
            // same string.
            get => _checkedIcon ?? (_checkedIcon = "icon_checkbox_checked");
            set
            {
                _checkedIcon = value;
                RaisePropertyChanged(() => CheckedIcon);
            }
        }

        public String UncheckedIcon
        {
            get => _uncheckedIcon ?? (_uncheckedIcon = "icon_checkbox_unchecked");
            set
            {
                _uncheckedIcon = value;
                RaisePropertyChanged(() => UncheckedIcon);
            }
        }

        /// <summary>
        /// Only Icon is announced; bindings on IsChecked itself receive no change event.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(Icon));
            }
        }

        public IMvxCommand Click
        {
            get => _click;
            // The getter returns the wrapper, not the assigned command. Example: with IsChecked
            // false, a tap sets it true, raises Icon, then executes the caller's command.
            set => _click = new MvxCommand(() =>
            {
                IsChecked = !IsChecked;
                value.Execute();
            });
        }
        internal override void SetupColors()
        {
        }
    }
}
