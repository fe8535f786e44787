/*
 * Builds the view model for a firmware-update list item from the flow parameters. It holds a
 * header label that shows the app package's firmware version, an image chosen by accessory type,
 * and a bordered install button that runs the caller's async update delegate. All three are set
 * once in the constructor, and their setters raise change notifications through SetProperty.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.ViewModels;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.Settings.Page.ListItems
{
    public class AccessoryFirmwareUpdateItemViewModel : MvxViewModel
    {
        public AccessoryFirmwareUpdateItemViewModel(
            AccessorySettingsFlowParameter parameters, 
            Func<Task> doFirmwareUpdateCommand)
        {
            // The text is looked up by key, and its format placeholder is filled with
            // parameters.AppPackageFirmwareVersion through string.Format.
            Label = new LabelViewModel
            {
                Text = new StringsIds("RFUNewACCFirmwareUpdateVersionTitle").Format(parameters.AppPackageFirmwareVersion),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderLeft
            };

            // Only TvAdapter gets its own image; TvAnalogStreamer and every other accessory type
            // fall to the same large streamer image.
            ImagePath = parameters.Device.AccessoryType switch
			{
	            AccessoryType.TvAdapter => "accessory_multimic_rfu",
	            AccessoryType.TvAnalogStreamer => "accessory_tvstreamer_rfu_large",
	            _ => "accessory_tvstreamer_rfu_large"
            };

            // The delegate is wrapped in MvxAsyncCommand, so pressing the button awaits the task
            // the delegate returns.
            Button = ButtonViewModelFactory.CreateBorderedButton(null, new StringsIds("RemoteOptimizationRFUUpdateButtonInstall"),
	            new MvvmCross.Commands.MvxAsyncCommand(doFirmwareUpdateCommand), ColorStyles.Light);
        }
        
        public LabelViewModel Label
        {
            get => _label;
            set => SetProperty(ref _label, value);
        }

        public string ImagePath
        {
	        get => _imagePath;
	        protected set => SetProperty(ref _imagePath, value);
        }

        public ButtonViewModel Button
        {
	        get => _button;
	        protected set => SetProperty(ref _button, value);
        }

		LabelViewModel _label;
		string _imagePath;
		ButtonViewModel _button;
    }
}
