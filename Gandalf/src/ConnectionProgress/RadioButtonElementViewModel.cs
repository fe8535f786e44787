/*
 * Holds a three-state radio button indicator and the icon model a view binds to. Setting State to
 * a new value raises a change notification for State and then replaces RadioButtonImageModel with
 * a freshly built icon from IconViewModelFromState, which raises its own notification. Setting the
 * same value does nothing. Each state maps to an icon name and a light-theme color: Undefined uses
 * the brand color and is marked indeterminate, Selected uses the success color, and Unselected
 * uses the brand color.
 */
using System.Linq.Expressions;
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;

namespace Gandalf.ConnectionProgress
{
    public class RadioButtonElementViewModel : MvxViewModel
    {
        private RadioButtonState state;
        public enum RadioButtonState
        {
            Undefined,
            Selected,
            Unselected
        }

        private static readonly string RadioButtonUndefinedImageName = "icon_radiobutton_s";

        private static readonly string RadioButtonSelectedImageName = "icon_dot_check_selected_s";

        private static readonly string RadioButtonDeselectedImageName = "icon_dot_denei_selected_m";
        private IconViewModel radioButtonImageModel;
        
        public RadioButtonElementViewModel()
        {
            // The starting icon is built here to match the Undefined case, because assigning the
            // field directly does not run the State setter.
            state = RadioButtonState.Undefined;
            radioButtonImageModel = new IconViewModel()
                                        {
                                            IconName = RadioButtonUndefinedImageName, 
                                            NormalColor = SharedThemeManager.LightTheme.Brand, 
                                            IsIndeterminate = true
                                        };
        }


        public RadioButtonState State
        {
            get { return state; }
            set
            {
                // With this guard, repeated assignments of the current state raise no notification
                // and build no new icon.
                if (value != state)
                {
                    state = value;
                    RaisePropertyChanged(() => State);
                    // The icon is swapped after the State notification, so listeners to State
                    // alone see the old icon model until the second notification arrives.
                    RadioButtonImageModel = IconViewModelFromState(state);
                }
            }
        }


        public IconViewModel RadioButtonImageModel
        {
            get { return radioButtonImageModel; }
            // The setter is private, so the icon changes only through State.
            private set {
                if (value != radioButtonImageModel)
                {
                    radioButtonImageModel = value;
                    RaisePropertyChanged(() => RadioButtonImageModel); 
                }
            }
        }

        private IconViewModel IconViewModelFromState(RadioButtonState state)
        {
            switch (state)
            {
                case RadioButtonState.Undefined:
                    return new IconViewModel()
                               {
                                   IconName = RadioButtonUndefinedImageName, 
                                   NormalColor = SharedThemeManager.LightTheme.Brand, 
                                   IsIndeterminate = true
                               };

                case RadioButtonState.Selected:
                    return new IconViewModel()
                               {
                                   IconName = RadioButtonSelectedImageName, 
                                   NormalColor = SharedThemeManager.LightTheme.Success
                               };

                case RadioButtonState.Unselected:
                    return new IconViewModel()
                               {
                                   IconName = RadioButtonDeselectedImageName, 
                                   NormalColor = SharedThemeManager.LightTheme.Brand
                               };

                // This branch is reached only for values outside the three named members, such as
                // an integer cast to the enum. Unlike Undefined, it does not set IsIndeterminate.
                default:
                    return new IconViewModel()
                               {
                                   IconName = RadioButtonUndefinedImageName, 
                                   NormalColor = SharedThemeManager.LightTheme.Brand
                               };
            }
        }
    }
}
