/*
 * Popup view model showing a message, a spinner and an optional button, plus fixed layout measures
 * for its view. MvvmCross calls Prepare with the (message, button text) tuple before Initialize,
 * which then builds the message label and the button from those two items and turns on the
 * background. Subclasses can override the colors, theme, label and button creation and the
 * button's action, which does nothing by default.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class SpinnerPopupViewModel : MvxViewModel<(StringsIds, StringsIds)>
    {
        /// <summary>
        /// Item1 is the message text and Item2 the button text; either may be null.
        /// </summary>
        private (StringsIds, StringsIds) _texts;
        private LabelViewModel _message;
        private ButtonViewModel _button;
        private bool _buttonVisible;
        private bool _addBackground;

        public override async Task Initialize()
        {
            await base.Initialize();

            Message = CreateMessage(_texts.Item1, SharedThemeManager.LightTheme.FontStyles.BodyTextRegular);
            Button = CreateButton(new MvxAsyncCommand(DoButtonCommand), _texts.Item2);
            AddBackground = true;
        }

        public override void Prepare((StringsIds, StringsIds) texts)
        {
            base.Prepare();
            _texts = texts;
        }

        /// <summary>
        /// Virtual appearance values subclasses can replace; SpinnerColor follows whichever theme
        /// SharedThemeManager.Theme returns when it is read.
        /// </summary>
        public virtual PelnoDor BackgroundColor => PelnoDor.WhiteColor;
        public virtual PelnoDor SpinnerColor => SharedThemeManager.Theme.Brand;
        public virtual IAppTheme AppTheme => SharedThemeManager.LightTheme;
        public PelnoDor DividerBackgroundColor => SharedThemeManager.LightTheme.Divider;
        /// <summary>
        /// Fixed layout numbers for the view; the Percent values are on a scale of 0 to 100.
        /// </summary>
        public float DialogCornerRadius => 10;
        public float DialogMaxHeightPercent => 80;
        public float DialogWidthPercent => 90;
        public float MessageTopMargin => 15;
        public float MessageSideMargin => 10;
        public float MessageBottomMargin => 20;
        public float SpinnerTopMargin => 30;
        public float SpinnerWidth => 100;
        public float SpinnerHeight => 100;
        public float SpinnerBottomMargin => 33.5f;
        public float ButtonsHeight => 60;
        public float DividerThickness => 1;

        public virtual LabelViewModel Message
        {
            get => _message;
            protected set => SetProperty(ref _message, value);
        }

        public virtual ButtonViewModel Button
        {
            get => _button;
            protected set => SetProperty(ref _button, value);
        }

        public virtual bool ButtonVisible
        {
            get => _buttonVisible;
            protected set => SetProperty(ref _buttonVisible, value);
        }

        public bool AddBackground
        {
            get => _addBackground;
            set => SetProperty(ref _addBackground, value);
        }

        protected virtual LabelViewModel CreateMessage(
            StringsIds text,
            FontStyle fontStyle)
        {
            return new LabelViewModel()
            {
                Text = text ?? new StringsIds(),
                FontStyle = fontStyle,
            };
        }

        protected virtual ButtonViewModel CreateButton(IMvxCommand command, StringsIds text)
        {
            // A null text hides the button, yet a button is still built with empty text, so Button
            // is set even when hidden.
            ButtonVisible = text != null;

            var buttonVM = ButtonViewModelFactory.CreateButton(
                iconName: null,
                text ?? new StringsIds(),
                command,
                ColorStyles.Light);

            buttonVM.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonPrimary;
            return buttonVM;
        }

        /// <summary>
        /// The default action completes immediately and does not close the popup.
        /// </summary>
        protected virtual Task DoButtonCommand()
        {
            return Task.CompletedTask;
        }
    }
}
