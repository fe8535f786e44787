using System;
using Gandalf.Managers.StartupManager.Rules;
using CyveZo.App.Common.Firework;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels
{
    public class DemoModeFeatureAvailability : MvvmCross.ViewModels.MvxViewModel, IRuleShowDialog<bool>, IRuleCompletion<bool>
    {

        public event EventHandler<bool> OnCompletion;

        /// <summary>
        /// Shows the demo-mode dialog through the default-button overload, so the single OK button
        /// closes it and then runs CompletionHandler.
        /// </summary>
        public void Execute()
        {
            DialogViewModel.ShowDialog(
               new Classes.StringsIds("AdvTitleDemo"),             // Title string
               new Classes.StringsIds("AdvDemo"),   // Message string
               float.NaN,                           // Use default yOffset
               DialogPlacement.NotSet,                                // Use default dialog placement
               null,                                // No checkbox
               false,                               // Checkbox value (checked/unchecked)
               CompletionHandler,                             // Completion handler
               true,                                // Android OS has special backbutton combo implementation
               null,                                // No icon displayed
               GNOrientation.Horizontal,            // Button orientation
               UITestIDs.DialogBoxDemoModePricePoint // UITestID
           );
        }

        /// <summary>
        /// Always reports true, whatever the dialog state, because the dialog offers no choice
        /// beyond closing it.
        /// </summary>
        private void CompletionHandler(DialogViewModel viewModel)
        {
            OnCompletion?.Invoke(this, true);
        }
    }
}
