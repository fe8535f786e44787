// Stand-in for MvvmCross: dialog fragments that own a view model and a binding context and run its lifecycle.
using System;
using Android.OS;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>A dialog fragment with the same view model lifecycle as MvxFragment; its view model is destroyed with it.</summary>
    public class MvxDialogFragment : DialogFragment, IMvxFragmentView
    {
        public MvxDialogFragment() => BindingContext = MvxFragmentViews.NewBindingContext(this);

        protected MvxDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) =>
            BindingContext = MvxFragmentViews.NewBindingContext(this);

        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext?.DataContext; set => BindingContext.DataContext = value; }
        public virtual IMvxViewModel ViewModel { get => DataContext as IMvxViewModel; set { DataContext = value; OnViewModelSet(); } }
        public virtual void OnViewModelSet() { }
        public virtual string UniqueImmutableCacheTag => Tag;

        public override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); MvxFragmentViews.Created(this); }
        public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }
        public override void OnDestroyView() { base.OnDestroyView(); BindingContext?.ClearAllBindings(); }
        public override void OnDestroy() { ViewModel?.ViewDestroy(true); base.OnDestroy(); }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment, IMvxFragmentView<TViewModel> where TViewModel : IMvxViewModel
    {
        public MvxDialogFragment()
        {
        }

        protected MvxDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
