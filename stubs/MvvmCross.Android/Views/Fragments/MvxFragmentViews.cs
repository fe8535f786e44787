// Stand-in for MvvmCross: what fragments and dialog fragments share (their binding context and the start of their view model).
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>
    /// The part of MvxFragment and MvxDialogFragment that is not their lifecycle forwarding: the
    /// binding context (its data context is the view model, its inflater the fragment's context)
    /// and what OnCreate does with the view model.
    /// </summary>
    internal static class MvxFragmentViews
    {
        public static IMvxBindingContext NewBindingContext(Fragment fragment) =>
            new MvxAndroidBindingContext(null, new MvxContextLayoutInflaterHolder(() => fragment.Context));

        /// <summary>Builds the view model the view's type names when none was handed to it, then calls ViewCreated.</summary>
        public static void Created(IMvxFragmentView view)
        {
            if (view.ViewModel == null)
                view.ViewModel = MvxViewModelTypeFinder.LoadFor(view.GetType());
            view.ViewModel?.ViewCreated();
        }
    }
}
