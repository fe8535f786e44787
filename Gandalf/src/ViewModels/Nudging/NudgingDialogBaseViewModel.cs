/*
 * Base view model for nudge dialogs that receives its whole configuration through a Guid. A static
 * ShowDialog overload creates an arguments object registered under a fresh Guid in the
 * NudgingDialogViewModelStateManager singleton, fills it and returns the Guid. Navigating with
 * that Guid then runs Prepare, which looks the arguments up, removes them from the manager and
 * copies them into the bindable properties. Prepare also wraps each close button so that pressing
 * it runs the button's own command and then closes the dialog. While the view is shown, a
 * CloseNudgingDialogMessage from the messenger presses the last close button the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Cross.Events;
using Gandalf.Nudging;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingDialogBaseViewModel : MvxViewModel<Guid>
    {
        /// <summary>
        /// Held between ViewAppearing and ViewDisappeared so that the same subscription can be
        /// removed; it is null until the view first appears.
        /// </summary>
        private MvxSubscriptionToken _closeDialogToken;
        private readonly IMvxMessenger _messenger;

        #region Properties

        private NudgeRectangle[] nudgeRectangles;

        /// <summary>
        /// Each setter in this region stores the value and raises PropertyChanged without comparing
        /// it to the old value, so reassigning the same value still notifies bindings.
        /// </summary>
        public NudgeRectangle[] NudgeRectangles
        {
            get { return nudgeRectangles; }
            set
            {
                nudgeRectangles = value;
                RaisePropertyChanged(nameof(NudgeRectangles));
            }
        }


        PelnoDor imageTint;

        public PelnoDor ImageTint
        {
            get => imageTint;
            set
            {
                imageTint = value;
                RaisePropertyChanged(nameof(ImageTint));
            }
        }

        List<NudgingDialogButtonViewModel> buttons;

        public List<NudgingDialogButtonViewModel> Buttons
        {
            get => buttons;
            set
            {
                buttons = value;
                RaisePropertyChanged(nameof(Buttons));
            }
        }

        NudgeDirection nudgeDirection;

        public NudgeDirection NudgeDirection
        {
            get => nudgeDirection;
            set
            {
                nudgeDirection = value;
                RaisePropertyChanged(nameof(NudgeDirection));
            }
        }

        bool displayCloseIcon;

        public bool DisplayCloseIcon
        {
            get => displayCloseIcon;
            set
            {
                displayCloseIcon = value;
                RaisePropertyChanged(nameof(DisplayCloseIcon));
            }
        }

        LabelViewModel titleViewModel;

        public LabelViewModel TitleViewModel
        {
            get => titleViewModel;
            set
            {
                titleViewModel = value;
                RaisePropertyChanged(nameof(TitleViewModel));
            }
        }

        string nudgingImage;

        public string NudgingImage
        {
            get => nudgingImage;
            set
            {
                nudgingImage = value;
                RaisePropertyChanged(nameof(NudgingImage));
            }
        }

        LabelViewModel messageViewModel;

        public LabelViewModel MessageViewModel
        {
            get => messageViewModel;
            set
            {
                messageViewModel = value;
                RaisePropertyChanged(nameof(MessageViewModel));
            }
        }

        TipType nudgingMessageType;

        public TipType NudgingMessageType
        {
            get => nudgingMessageType;
            set
            {
                nudgingMessageType = value;
                RaisePropertyChanged(nameof(NudgingMessageType));
            }
        }

        PelnoDor backgroundColor;
        public PelnoDor BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                RaisePropertyChanged(nameof(BackgroundColor));
            }
        }

        PelnoDor buttonBackgroundColor;
        public PelnoDor ButtonBackgroundColor
        {
            get => buttonBackgroundColor;
            set
            {
                buttonBackgroundColor = value;
                RaisePropertyChanged(nameof(ButtonBackgroundColor));
            }
        }

        private float cornerRadius;

        public float CornerRadius
        {
            get { return cornerRadius; }
            set
            {
                cornerRadius = value;
                RaisePropertyChanged(nameof(CornerRadius));

            }
        }

        #endregion

        #region Constructors

        public NudgingDialogBaseViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        #endregion
        #region MvxViewModel<Guid>

        /// <summary>
        /// The parameter is the Guid returned by ShowDialog. Any exception in the setup below,
        /// including a missing state manager singleton or a null Buttons list reaching Where, is
        /// rethrown wrapped, with the original as the inner exception.
        /// </summary>
        public override void Prepare(Guid parameter)
        {
            try
            {
                var manager = Mvx.IoCProvider.GetSingleton<NudgingDialogViewModelStateManager>();
                var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                if (manager.TryGetItem(parameter, out var arguments))
                {
                    // Removing the entry makes the arguments single-use: a second Prepare with the
                    // same Guid falls through to the default arguments.
                    manager.Remove(parameter);
                }
                else
                {
                    // For an unknown Guid, defaults are built with empty title and message ids and
                    // no image.
                    arguments = new NudgingDialogViewModelInitArguments();
                    arguments.FillDefaultArguments(new StringsIds(), new StringsIds(), null);
                }
                Buttons = arguments.Buttons;
                DisplayCloseIcon = arguments.DisplayCloseIcon;
                TitleViewModel = arguments.TitleViewModel;
                MessageViewModel = arguments.MessageViewModel;
                NudgeDirection = arguments.NudgeDirection;
                NudgeRectangles = arguments.NudgeRectangles;
                BackgroundColor = arguments.BackgroundColor;
                NudgingImage = arguments.NudgingImage;
                ButtonBackgroundColor = arguments.ButtonBackgroundColor;
                ImageTint = arguments.ImageTintColor;
                CornerRadius = arguments.CornerRadius;

                // Only buttons flagged IsCloseButton are wrapped; the others keep their command
                // untouched.
                foreach (var closeButton in Buttons.Where(x => x.IsCloseButton))
                {
                    // The original command is captured before it is replaced, so the new command
                    // runs it first and then closes this dialog; a close button without a command
                    // still closes.
                    var cmd = closeButton.Click;
                    closeButton.Click = new MvxCommand(() =>
                    {
                        cmd?.Execute();
                        navigationService.Close(this);
                    });
                }
            }
            catch (Exception e)
            {
                throw new Exception("Failed to init the Nud\t$$gingDialogViewModel. " +
                    "Make sure you have registered a NudgingDialogViewModelStateManager singleton (e.g. in Setup.cs call Mvx.RegisterSingleton (() => new NudgingDialogViewModelStateManager ()))." +
                    " Also, if you have registered init arguments by id, " +
                    "make sure it is the same id you use in your ShowViewModel call.", e);
            }
        }
        #endregion

        #region Web Stuff
        /// <summary>
        /// Registers a new arguments object under a fresh Guid. The caller fills it before
        /// navigating, and its Id is what Prepare later looks up.
        /// </summary>
        public static NudgingDialogViewModelInitArguments CreateAndRegisterArguments()
        {
            return Mvx.IoCProvider.GetSingleton<NudgingDialogViewModelStateManager>().StartNew(Guid.NewGuid());
        }

        /// <summary>
        /// Only prepares and registers the arguments and returns their Guid; it does not navigate.
        /// Title, message and image come from the nudge information, while rectangles and message
        /// type override the defaults only when given (non-null, not NoTip).
        /// </summary>
        public static Guid ShowDialog(NudgeInformation NudgeMessage, NudgeRectangle[] rectangles = null, TipType NudgingMessageType = TipType.NoTip)
        {
            NudgingDialogViewModelInitArguments args = CreateAndRegisterArguments();
            args.FillDefaultArguments(new StringsIds(NudgeMessage.NudgeKeyHeader), new StringsIds(NudgeMessage.NudgeKey), NudgeMessage.NudgeImage);
            if (rectangles != null)
                args.NudgeRectangles = rectangles;
            if (NudgingMessageType != TipType.NoTip)
            {
                args.NudgingMessageType = NudgingMessageType;
            }
            return args.Id;
        }

        public static Guid ShowDialog(NudgeInformation NudgeMessage, IEnumerable<NudgingDialogButtonViewModel> buttons, NudgeRectangle[] rectangles = null, TipType NudgingMessageType = TipType.NoTip)
        {
            // Checked before registering, so a null list leaves no entry behind in the state
            // manager.
            if (buttons == null)
            {
                throw new ArgumentNullException(nameof(buttons));
            }

            NudgingDialogViewModelInitArguments args = CreateAndRegisterArguments();
            args.TitleViewModel = NudgingDialogViewModelInitArguments.CreateDefaultTitleViewModel(new StringsIds(NudgeMessage.NudgeKeyHeader));
            args.MessageViewModel
                = NudgingDialogViewModelInitArguments.CreateDefaultMessageViewModel(new StringsIds(NudgeMessage.NudgeKey));
            // Only Cards nudges get the arrow beside them; every other item gets it above or below.
            args.NudgeDirection = NudgeMessage.NudgeItem == NudgeItem.Cards ? NudgeDirection.Horizontical : NudgeDirection.Vertical;
            //Here we override always the image asset - be careful who sets it.
            args.NudgingImage = NudgeMessage.NudgeImage;
            if (NudgingMessageType != TipType.NoTip)
            {
                args.NudgingMessageType = NudgingMessageType;
            }

            // The caller's buttons are appended after whatever buttons the new arguments already
            // hold.
            args.Buttons.AddRange(buttons);
            if (rectangles != null)
                args.NudgeRectangles = rectangles;

            return args.Id;
        }

        public static void ShowDialog(Guid id)
        {
        }
        #endregion

        #region Events and messengers
        /// <summary>
        /// Executing the last close button's wrapped command runs its own action and closes the
        /// dialog; with no buttons or no close button nothing happens.
        /// </summary>
        private void OnCloseNudgingDialog(CloseNudgingDialogMessage obj)
        {
            Buttons?.LastOrDefault(x => x.IsCloseButton)?.Click?.Execute();
        }

        public override void ViewAppearing()
        {
            // Subscribing only while the view is visible keeps close messages from reaching a
            // dialog that is not on screen.
            _closeDialogToken = _messenger.Subscribe<CloseNudgingDialogMessage>(OnCloseNudgingDialog);
        }

        public override void ViewDisappeared()
        {
            _messenger.Unsubscribe<CloseNudgingDialogMessage>(_closeDialogToken);
        }
        #endregion
    }
}
