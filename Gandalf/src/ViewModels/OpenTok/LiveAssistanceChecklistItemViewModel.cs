/*
 * Holds one row of the live assistance checklist: top and bottom labels, an icon, a status
 * checkmark and a button carrying a UI test id. StatusOK switches the checkmark between a
 * success-coloured check and an alert-coloured failure icon. ShowBorder is derived from both
 * StatusOK and Clickable, so each of those setters re-raises it.
 */
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.OpenTok
{
    public class LiveAssistanceChecklistItemViewModel : MvxViewModel
    {
        static readonly ILogger logger = LogProvider.LogManager.GetLogger<LiveAssistanceChecklistViewModel>();

        public MvxCommand DialogLaunchCommand { get; set; }

        private LabelViewModel topLabel;
        private LabelViewModel bottomLabel;
        private IconViewModel icon;
        private IconViewModel checkmarkIcon;
        private ButtonViewModel _checkListItemButton;
        private bool clickable;
        private bool statusOK;

        public LabelViewModel TopLabel
        {
            get { return topLabel; }
            set { SetProperty(ref topLabel, value); }
        }

        public LabelViewModel BottomLabel
        {
            get { return bottomLabel; }
            set { SetProperty(ref bottomLabel, value); }
        }

        public IconViewModel Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        public bool StatusOK
        {
            get { return statusOK; }
            set
            {
                // Mutates the existing CheckmarkIcon, so it must be non-null. The constructor
                // ensures this unless the property is later set to null. Because the icon object
                // is not replaced, its change notification is raised explicitly below.
                CheckmarkIcon.IconName = value ? "icon_dot_check_selected_s" : "icon_dot_denei_selected_m";

                CheckmarkIcon.NormalColor = value
                    ? SharedThemeManager.LightTheme.Success
                    : SharedThemeManager.LightTheme.Alert;

                SetProperty(ref statusOK, value);
                RaisePropertyChanged(() => CheckmarkIcon);
                RaisePropertyChanged(() => ShowBorder);
            }
        }

        public bool ShowBorder
        {
            get
            {
                logger.Debug("ShowBorder is: {0}", !StatusOK && Clickable);
                // True only for a clickable item whose status is not OK. For example, Clickable
                // true with StatusOK false gives true, and every other combination gives false.
                return !StatusOK && Clickable;
            }
        }

        public bool Clickable
        {
            get { return clickable; }
            set
            {
                SetProperty(ref clickable, value);
                RaisePropertyChanged(() => ShowBorder);
            }
        }

        public IconViewModel CheckmarkIcon
        {
            get { return checkmarkIcon; }
            set { SetProperty(ref checkmarkIcon, value); }
        }

        public ButtonViewModel CheckListItemButton
        {
            get { return _checkListItemButton; }

            set { SetProperty(ref _checkListItemButton, value); }
        }
        

        public LiveAssistanceChecklistItemViewModel()
        {
            // Starts with the success look while statusOK itself starts false, so icon and status
            // can disagree until StatusOK is first set.
            CheckmarkIcon = new IconViewModel()
            {
                IconName = "icon_dot_check_selected_s",
                NormalColor = SharedThemeManager.LightTheme.Success
            };

            CheckListItemButton = new ButtonViewModel()
            {
                UITestID = UITestIDs.LiveAssistanceCheckListItemButton
            };
        }
    }
}
