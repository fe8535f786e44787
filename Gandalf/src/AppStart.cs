/*
 * Hooks into MvvmCross startup: application startup first resolves the app state manager from the
 * IoC container and calls its OnStart, then runs the default startup.
 */
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Model.Managers;
using System.Threading.Tasks;

namespace Gandalf
{
    public class AppStart : MvxAppStart
    {
        public AppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            // Completes at once without navigating, so this class never opens a first view model.
            return Task.CompletedTask;
        }

        protected override Task<object> ApplicationStartup(object hint = null)
        {


            Mvx.IoCProvider.Resolve<IAppStateManager>().OnStart();


            return base.ApplicationStartup(hint);
        }
    }
}
