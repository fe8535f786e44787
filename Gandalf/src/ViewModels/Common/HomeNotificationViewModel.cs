/*
 * Presents a dismissible home-screen notice whose visibility and kind live in a
 * HomeNotificationData singleton taken from the MvvmCross IoC container, so every instance reads
 * and writes the same state. The constructor builds the OK button, subscribes to the data's
 * PropertyChanged and calls Configure, which picks the title and message text keys for the current
 * kind. Each change the data raises is re-raised under the same property name and followed by
 * Configure, so bound views and labels track the shared state. ViewAppearing and ViewDisappeared
 * attach and detach that subscription as the view comes and goes.
 */
using System;
using Gandalf.Classes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class HomeNotificationViewModel: MvxViewModel
    {
        public HomeNotificationViewModel()
        {
            buttonModel = CreateDefaultButtonViewModel();
            data = Mvx.IoCProvider.GetSingleton<HomeNotificationData>();
            data.PropertyChanged += DataOnPropertyChanged;
            // Configure throws NotSupportedException unless the shared NotificationType is Update
            // or Rollback, so the data must hold one of those before this view model is created.
            Configure();
        }
        
        #region Public properties
        
        public LabelViewModel TitleLabel 
        { 
            get => titleLabel; 
            set => SetProperty(ref titleLabel, value); 
        }
        
        public LabelViewModel MessageLabel
        {
            get => messageLabel;
            set => SetProperty(ref messageLabel, value);
        }

        public PelnoDor BackgroundColor
        {
            get => backgroundColor;
            set => SetProperty(ref backgroundColor, value);
        }

        public PelnoDor ButtonBackgroundColor
        {
            get => buttonBackgroundColor;
            set => SetProperty(ref buttonBackgroundColor, value);
        }
        
        public ButtonViewModel ButtonModel
        {
            get => buttonModel;
            set => SetProperty(ref buttonModel, value);
        }
        
        /// <summary>
        /// Writes go straight to the shared data; bindings here only refresh if the data raises
        /// PropertyChanged for it.
        /// </summary>
        public bool ShowNotification
        {
            get => data.ShowNotification;
            set => data.ShowNotification = value;
        }

        public HomeNotificationType NotificationType
        {
            get => data.NotificationType;
            set
            {
                data.NotificationType = value;
                // Rebuilds the labels right away instead of waiting for a notification from the
                // data.
                Configure();
            }
        }
        
        #endregion
        
        #region Overrides

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            AttachDataEventHandlers();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            DetachDataEventHandlers();   
        }
        
        #endregion

        #region Private methods

        private void AttachDataEventHandlers()
        {
            // Removing first keeps a single subscription even though the constructor already
            // subscribed, so each data change is forwarded once rather than twice.
            DetachDataEventHandlers();
            data.PropertyChanged += DataOnPropertyChanged;
        }

        private void DetachDataEventHandlers()
        {
            data.PropertyChanged -= DataOnPropertyChanged;
        }
        
        private ButtonViewModel CreateDefaultButtonViewModel()
        {
            return new ButtonViewModel
            {
                Click = new MvxCommand(() =>
                {
                    // Hides the notice for every consumer of the singleton, not just this view
                    // model.
                    ShowNotification = false;
                }),
                Label = CreateDefaultButtonLabel()
            };
        }

        private static LabelViewModel CreateDefaultButtonLabel()
        {
            var fontStyle = SharedThemeManager.DarkTheme.FontStyles.SmartButtonActiveCenter;
            fontStyle.TextColor = SharedThemeManager.DarkTheme.ElementContrast;
            return new LabelViewModel
            {
                FontStyle = fontStyle,
                Text = new StringsIds("ROSNewRSRNotificationProgramAddedButtonOk")
            };
        }

        /// <summary>
        /// Maps Update to the "Updated" header and body keys and Rollback to the "Restored" pair;
        /// any other value throws. New label view models replace the old ones, so TitleLabel and
        /// MessageLabel raise change notifications.
        /// </summary>
        private void Configure()
        {
           (string titleKey, string messageKey) = NotificationType switch
           {
               HomeNotificationType.Update => ("ROSNewRSRNotificationProgramUpdatedHeader", "ROSNewRSRNotificationProgramUpdatedBody"),
               HomeNotificationType.Rollback => ("ROSNewRSRNotificationProgramRestoredHeader", "ROSNewRSRNotificationProgramRestoredBody"),
               _ => throw new NotSupportedException($"The notification type {NotificationType} is not supported")

           };
           
           TitleLabel = Nudging.NudgingDialogViewModelInitArguments.CreateDefaultTitleViewModel(new StringsIds(titleKey));
           MessageLabel = Nudging.NudgingDialogViewModelInitArguments.CreateDefaultMessageViewModel(new StringsIds(messageKey));
        }

        private void DataOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The data's property name is forwarded as is, so a data change named ShowNotification
            // or NotificationType refreshes the matching binding here. Configure then runs for
            // every property, not only NotificationType.
            RaisePropertyChanged(e.PropertyName);
             Configure();
        }
        
        #endregion
        
        #region Private members
        private LabelViewModel titleLabel;
        private LabelViewModel messageLabel;
        private ButtonViewModel buttonModel;
        private HomeNotificationData data;
        /// <summary>
        /// Initializers run before the constructor body, so both colors come from the dark theme
        /// and stay fixed unless the setters are called.
        /// </summary>
        private PelnoDor backgroundColor = SharedThemeManager.DarkTheme.BackgroundDialog2;
        private PelnoDor buttonBackgroundColor = SharedThemeManager.DarkTheme.BackgroundDialog3;
        
        #endregion
    }
}
