using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;

namespace Gandalf.ROS
{
    /// <summary>
    /// Represents a base model for any ROS details that might contain generic exceptions to be displayed.
    /// </summary>
    public abstract class ROSDetailsViewModel<TParameter> : RosViewModelBase<TParameter> where TParameter : class, new()
    {
        protected ROSDetailsViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
            // Pages begin with a loading indicator and an empty title until CreateItems replaces
            // them.
            this.Items = new ObservableCollection<object>(CreateLoadingItems());
            this.Title = CreateTitle(new StringsIds());
        }

        /// <summary>
        /// Gets the items to display on the details part of the page
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public ObservableCollection<object> Items { get; private set; }

        private string titleText;

        /// <summary>
        /// Gets the title string to identify the page in tests, may be empty
        /// </summary>
        public string TitleText
        {
            get => titleText;
            protected set => SetProperty(ref titleText, value);
        }

        /// <summary>
        /// Loads the details for this RFT
        /// </summary>
        /// <returns></returns>
        public async Task LoadDetailsAsync()
        {
            // Exceptions from CreateItems are not caught here. Subclasses must turn failures into
            // exception items themselves.
            Items.Reload(await CreateItems());
        }

        /// <summary>
        /// Creates an alert item for not being able to retrieve the current item.
        /// </summary>
        /// <returns></returns>
        protected ROSDetailsExceptionViewModel[] CreateExceptionItems()
        {
            return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageRetrieveData"));
        }

        /// <summary>
        /// Creates an alert item for not being able to retrieve the current item.
        /// </summary>
        /// <returns></returns>
        protected ROSDetailsExceptionViewModel[] CreateExceptionItems(Exception ex)
        {
            // The raw exception message is appended after the localized text, with no separator.
            return CreateExceptionItems(new StringsIds("ROSExceptionAlertMessageRetrieveData") + ex.Message);
        }

        /// <summary>
        /// Creates an alert item for not being able to retrieve the current item with custom message.
        /// </summary>
        /// <returns></returns>
        protected ROSDetailsExceptionViewModel[] CreateExceptionItems(StringsIds message)
        {
            return new ROSDetailsExceptionViewModel[]
            {
                new ROSDetailsExceptionViewModel
                {
                    Message = new LabelViewModel
                    {
                        FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                        Text = message
                    },
                    Icon = new IconViewModel
                        {IconName = "con_alert_m", NormalColor = PelnoDor.Empty}
                }
            };
        }

        /// <summary>
        /// Creates the loading items.
        /// </summary>
        /// <returns></returns>
        protected object[] CreateLoadingItems()
        {
            return new[]
            {
                new LoadingViewModel
                {
                    Message = new StringsIds("RemoteOptimizationRFXDetailsLoadingMessage")
                }
            };
        }
    }
}
