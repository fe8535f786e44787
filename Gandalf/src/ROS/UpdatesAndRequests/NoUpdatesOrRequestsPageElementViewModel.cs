/*
 * Provides the placeholder page element shown when a list of updates and requests is empty. The
 * field initialisers hold the texts for the no-open case. The constructor replaces them for the
 * no-closed case and blanks the message when hearing instruments are not connected. It adds a
 * request-help button only in the no-open case with instruments connected. Tapping that button
 * stores the root view model on RsrFlowManager before navigating to LaunchViewModel.
 */
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using	MvvmCross.Navigation;

namespace Gandalf.ROS.UpdatesAndRequests
{
    public class NoUpdatesOrRequestsPageElementViewModel : PageElementViewModel
    {

        /// <summary>
        /// The field initialisers run before the constructor body, so these texts are the defaults
        /// that the switch may overwrite.
        /// </summary>
        private LabelViewModel header = new LabelViewModel()
        {
            FontStyle = HeaderFont,
            Text = new StringsIds("RemoteOptimizationRFXInstallNewFittingNonAvailableNoPreviousRequests")
        };

        private LabelViewModel message = new LabelViewModel()
        {
            FontStyle = MessageFont,
            Text = new StringsIds("RemoteOptimizationRFXInstallNewFittingNonAvailableLabelNoPreviousRequests")
        };

        private ButtonViewModel requestHelpButton;

        private readonly IMvxNavigationService _navigationService;

		public NoUpdatesOrRequestsPageElementViewModel(IMvxViewModel rootViewModel, IMvxNavigationService navigationService, NoUpdatesType type, bool areHisConnected)
        {
            // This must be set before CreateRequestHelpButton runs, because the button's command
            // captures RootViewModel when it is created.
            RootViewModel = rootViewModel;
            _navigationService = navigationService;

            // Any type not listed keeps the default texts and gets no button.
            switch (type)
            {
                case NoUpdatesType.NoOpenUpdatesAndRequests:
                    if (areHisConnected)
                    {
                        requestHelpButton = CreateRequestHelpButton();
                    }
                    break;

                // The no-closed case never gets a button, whether or not instruments are
                // connected.
                case NoUpdatesType.NoClosedUpdatesAndRequests:
                    header.Text = new StringsIds("RemoteOptimizationRFXNonClosedAvailableNoRequests");
                    message.Text = new StringsIds("RemoteOptimizationRFXNonClosedAvailableLabelNoRequests");
                    break;
            }

            // Clear teh message if the HIs are NOT connected
            if (!areHisConnected)
            {
                message.Text = new StringsIds();
            }
        }

        public LabelViewModel Header
        {
            get { return header; }
            // SetProperty raises a change notification, so the bound view updates when a property
            // is replaced.
            set { SetProperty(ref header, value); }
        }

        public LabelViewModel Message
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        public ButtonViewModel RequestHelpButton
        {
            get { return requestHelpButton; }
            set { SetProperty(ref requestHelpButton, value); }
        }

        private static FontStyle CreateHeaderFont()
        {
            return SharedThemeManager.LightTheme.FontStyles.HeaderCenter;
        }

        private static FontStyle CreateMessageFont()
        {
            return SharedThemeManager.LightTheme.FontStyles.BodyLeft;
        }

        /// <summary>
        /// Sets a bold weight on the theme's centred smart-button font.
        /// </summary>
        private static FontStyle CreateButtonFont()
        {
            var font = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter;
            font.Weight = "Bold";
            return font;
        }

        /// <summary>
        /// Static fields are initialised before any instance, so the instance field initialisers
        /// above can use them.
        /// </summary>
        private static readonly FontStyle HeaderFont = CreateHeaderFont();
        private static readonly FontStyle MessageFont = CreateMessageFont();
        private static readonly FontStyle ButtonFont = CreateButtonFont();
        public IMvxViewModel RootViewModel { get; private set; }

        /// <summary>
        /// The root is captured when the command is created and written to the static property
        /// before navigation starts.
        /// </summary>
        private IMvxCommand CreateRequestHelpTap(IMvxViewModel root)
        {
            return new MvxCommand( async () =>
            {
                RsrFlowManager.RsrRequestFromEmptyRootViewModel = root;
                await _navigationService.Navigate<LaunchViewModel>();
            });
        }

        /// <summary>
        /// The button is always enabled and has a 1-unit divider-coloured border with corner radius
        /// 4.
        /// </summary>
        private ButtonViewModel CreateRequestHelpButton()
        {
            return new ButtonViewModel
            {
                Label = new LabelViewModel()
                {
                    FontStyle = ButtonFont,
                    Text = new StringsIds("RemoteOptimizationRFXInstallNewFittingNonAvailableButtonNoPreviousRequests")
                },
                Click = CreateRequestHelpTap(RootViewModel),
                Enabled = true,
                BorderColor = SharedThemeManager.LightTheme.Divider,
                BorderWidth = 1f,
                BorderCornerRadius = 4f,
                ShowBorder = true
            };
        }
    }
}
