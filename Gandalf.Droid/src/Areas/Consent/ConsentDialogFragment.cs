using Android.OS;
using Android.Runtime;
using Gandalf.Consent.ViewModels;
using Gandalf.Droid.Shared.Dialogs;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Consent
{
    /// <summary>
    /// The consent flow's dialog. It opens as a please-wait dialog; the flow then gives a consent
    /// dialog view model its result and asks the views to refresh it, and the shown dialog takes
    /// that view model: it shows the result and its buttons answer for it.
    /// </summary>
    [Register("gandalf.droid.areas.consent.ConsentDialogFragment")]
    [MvxDialogFragmentPresentation(false, ViewModelType = typeof(ConsentDialogViewModel))]
    public class ConsentDialogFragment : GNDialogFragment
    {
        public new ConsentDialogViewModel ViewModel
        {
            get => (ConsentDialogViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        private static IGNViewDispatcher Dispatcher => MvxSingleton<IMvxMainThreadDispatcher>.Instance as IGNViewDispatcher;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Dispatcher != null)
            {
                Dispatcher.RefreshViewModelCalled += OnRefreshViewModelCalled;
            }
        }

        public override void OnDestroy()
        {
            if (Dispatcher != null)
            {
                Dispatcher.RefreshViewModelCalled -= OnRefreshViewModelCalled;
            }

            base.OnDestroy();
        }

        private void OnRefreshViewModelCalled(object sender, ViewModelEventArgs e)
        {
            if (e.ViewModel is ConsentDialogViewModel refreshed && refreshed != ViewModel)
            {
                Activity?.RunOnUiThread(() => ViewModel = refreshed);
            }
        }
    }
}
