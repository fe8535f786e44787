/*
 * Button state that combines an optional icon and label with a click command, border settings and
 * theme colours. Assigning Click moves a CanExecuteChanged subscription from the old command to
 * the new one. Each such event sets Enabled from CanExecute, which in turn pushes the same value
 * down to Label and Icon. SetupColors copies the theme's button style onto the button and its
 * children.
 */
using System;
using MvvmCross.Commands;

namespace Gandalf.ViewModels.Common
{
    public class ButtonViewModel : UISelectorViewModel
    {
        private IMvxCommand _click;
        public IconViewModel Icon { get; set; }
        public LabelViewModel Label { get; set; }
        public PelnoDor PressedColor { get; set; }

        /// <summary>
        /// SetProperty returns false for the same command, so reassigning it leaves the
        /// subscription untouched; otherwise the old command is unhooked so it no longer updates
        /// this button. Assigning does not query CanExecute, so Enabled follows the command only
        /// after the command raises CanExecuteChanged.
        /// </summary>
        public IMvxCommand Click
        {
            get => _click;
            set
            {
                var oldValue = Click;
                if (SetProperty(ref _click, value))
                {
                    if (oldValue != null)
                        oldValue.CanExecuteChanged -= CanExecuteChanged;
                    if (Click != null)
                        Click.CanExecuteChanged += CanExecuteChanged;
                }
            }
        }
        public bool TrailingIconPosition { get; set; }

        public bool ShowBorder { get; set; }

        public PelnoDor BorderColor { get; set; }

        public float BorderWidth { get; set; }

        public float BorderCornerRadius { get; set; }

        /// <summary>
        /// Label and Icon are plain settable properties and may be null, hence the checks; children
        /// assigned later do not receive the current value.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                if (Label != null)
                {
                    Label.Enabled = value;
                }
                if (Icon != null)
                {
                    Icon.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Children get the normal, disabled and selected colours only, and PressedColor stays on
        /// the button itself. The border values are fixed: width 1 and corner radius 3, using the
        /// theme's divider colour.
        /// </summary>
        internal override void SetupColors()
        {
            IAppTheme theme = Theme;
            NormalColor = theme.ButtonStyle.NormalColor;
            DisabledColor = theme.ButtonStyle.DisabledColor;
            SelectedColor = theme.ButtonStyle.SelectedColor;
            PressedColor = theme.ButtonStyle.PressedColor;

            if (Icon != null)
            {
                Icon.NormalColor = theme.ButtonStyle.NormalColor;
                Icon.DisabledColor = theme.ButtonStyle.DisabledColor;
                Icon.SelectedColor = theme.ButtonStyle.SelectedColor;
            }

            if (Label != null)
            {
                Label.NormalColor = theme.ButtonStyle.NormalColor;
                Label.DisabledColor = theme.ButtonStyle.DisabledColor;
                Label.SelectedColor = theme.ButtonStyle.SelectedColor;
            }

            BorderColor = Theme.Divider;
            BorderWidth = 1;
            BorderCornerRadius = 3;
        }

        /// <summary>
        /// The sender is the command whose state changed; a sender of any other type is ignored.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (sender is IMvxCommand command)
            {
                Enabled = command.CanExecute();
            }
        }
    }
}
