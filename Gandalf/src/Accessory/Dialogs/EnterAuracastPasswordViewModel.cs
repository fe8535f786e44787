/*
 * Asks for a broadcast password, showing the stream's name in the message and, in its error
 * variant, a red wrong-password title. SetInitialData supplies the stream name, an optional
 * current broadcast code and the error flag, and must run before Initialize, which reads them. The
 * typed Password enables OK only when it is long enough, and BroadcastCode turns it into a
 * fixed-size zero-padded byte array. The chosen button completes the task from
 * GetLastNavigationResult with true for OK or false for cancel.
 */
using Gandalf.Accessory.Base;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Gandalf.Classes;

namespace Gandalf.Accessory.Dialogs
{
    public class EnterAuracastPasswordViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>, IDialogNavigationResultViewModel
    {
        private TaskCompletionSource<bool>? _closeCompletionSource;
        private string? _streamName;
        private bool _isError;
        private byte[]? _initialBroadcastCode;
        private string? _password;

        public EnterAuracastPasswordViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {

        }

        public EditorViewModel? Editor { get; set; }

        public float EditorHeight => 36;

        public float EditorMarginSide => 14.5f;

        public float EditorMarginTop => 70;

        public float EditorMarginBottom => 20;

        public string? Password
        {
            get => _password;
            set
            {
                // The equality check skips re-evaluating the button and raising notifications when
                // the same text is set again.
                if (_password != value)
                {
                    // Length is counted in UTF-8 bytes, so a character such as é counts two toward
                    // BroadcastCodeMinByteLength; whitespace-only input never enables OK.
                    PrimaryAction.Enabled = !string.IsNullOrWhiteSpace(value) && Encoding.UTF8.GetByteCount(value) >= AccessorySettingsConfiguration.BroadcastCodeMinByteLength;
                    RaisePropertyChanged(() => PrimaryAction);

                    SetProperty(ref _password, value);
                }
            }
        }

        public byte[]? BroadcastCode
        {
            get
            {
                if (Password == null) return null;

                // The array always has BroadcastCodeMaxByteLength bytes; bytes past the encoded
                // password stay zero, the padding Initialize trims when decoding an initial code.
                var broadcastCode = new byte[AccessorySettingsConfiguration.BroadcastCodeMaxByteLength];

                Encoding.UTF8.GetBytes(Password, 0, Password.Length, broadcastCode, 0);

                return broadcastCode;
            }
        }

        protected override LabelViewModel CreateTitle(StringsIds text, FontStyle fontStyle)
        {
            var label = base.CreateTitle(text, fontStyle);
            // The title is red in the error variant and black otherwise.
            label.NormalColor = _isError ? PelnoDor.RedColor : PelnoDor.BlackColor;
            return label;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            _closeCompletionSource = new TaskCompletionSource<bool>();

            Title.Text = _isError ? new StringsIds("ACCSettingsAuracastWrongPW") : new StringsIds("ACCSettingsAuracastEnterPW");

            SecondaryAction.Label.Text = new StringsIds("CompatibilityButtonCancel");
            PrimaryAction.Label.Text = new StringsIds("ConsentPopupButtonOK");

            // The placeholder in the localized body is replaced by a line break and the stream
            // name, so the name appears on its own line.
            Message.Text = new StringsIds("ACCSettingsAuracastEnterPWBody", Resources.Strings.ACCSettingsAuracastEnterPWBody.Replace("[Broadcast name]", Environment.NewLine + _streamName));

            PrimaryAction.Enabled = false;

            SecondaryActionVisible = true;

            // Setting Password runs its setter, so an initial code long enough re-enables OK right
            // after it was disabled above.
            Password = _initialBroadcastCode != null ? Encoding.UTF8.GetString(_initialBroadcastCode).TrimEnd('\0') : null;

            Editor = new EditorViewModel { MaxByteLength = AccessorySettingsConfiguration.BroadcastCodeMaxByteLength, IsSingleLine = true, InnerText = Password };
        }

        protected override Task DoPrimaryCommand()
        {
            _closeCompletionSource?.TrySetResult(true);
            return NavigationService.Close(this);
        }

        protected override Task DoSecondaryCommand()
        {
            _closeCompletionSource?.TrySetResult(false);
            return NavigationService.Close(this);
        }

        public Task<bool> GetLastNavigationResult()
        {
            return _closeCompletionSource!.Task;
        }

        public void SetInitialData(string? streamName, byte[]? initialBroadcastCode = null, bool isError = false)
        {
            this._streamName = streamName;
            this._initialBroadcastCode = initialBroadcastCode;
            _isError = isError;
        }
    }
}
