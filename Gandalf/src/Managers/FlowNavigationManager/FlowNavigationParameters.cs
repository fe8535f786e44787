/*
 * Describes one navigation request, with all values fixed at construction: the view model type to
 * show, whether the back button is enabled on that screen, and the parameter handed to the view
 * model.
 */
using System;

namespace Gandalf.Managers.FlowNavigationManager
{
    public class FlowNavigationParameters<TViewModelParameter>
    {
        public Type ViewModelType { get; }

        public bool BackButtonIsEnabled { get; }

        public TViewModelParameter ViewModelParameter { get; }

        public FlowNavigationParameters(Type viewModelType, bool backButtonIsEnabled, TViewModelParameter viewModelParameter)
        {
            ViewModelType = viewModelType;
            BackButtonIsEnabled = backButtonIsEnabled;
            ViewModelParameter = viewModelParameter;
        }
    }
}
