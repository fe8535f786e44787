/*
 * Runs the set-up sequence for custom views that implement ICustomDroidView or
 * ICustomConstraintLayout. Each public entry first creates the view's binding context. If a view
 * model is already present, set-up runs at once; otherwise it is deferred with DelayBind until the
 * data context arrives. Set-up calls the view's Initialize and, for constraint layouts, adds the
 * controls it creates and applies its constraints. Bindings are built last, so they target
 * controls that already exist.
 */
using System;
using System.Linq;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Cross.CustomViewTemplate
{
    // ReSharper disable once CheckNamespace

    internal static partial class CustomDroidViewExtensions
    {
        /// <summary>
        /// The interface is implemented by the view itself, so the source is cast straight to
        /// TView. An implementer that is not a TView would throw here.
        /// </summary>
        private static TView View<TView, TViewModel>(this ICustomDroidView<TView, TViewModel> source)
            where TView : View, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            return (TView)source;
        }

        internal static void InitializeCustomView<TView, TViewModel>(this ICustomDroidView<TView, TViewModel> source)
            where TView : View, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            WrappedInitialize(source, () =>
                                      {
                                          InnerInitialize(source);
                                      }
                             );
        }

        /// <summary>
        /// The lambda passes source with its ICustomConstraintLayout static type, which selects the
        /// InnerInitialize overload that also builds controls and constraints.
        /// </summary>
        internal static void InitializeCustomView<TView, TViewModel>(this ICustomConstraintLayout<TView, TViewModel> source)
            where TView : ConstraintLayout, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            WrappedInitialize(source, () =>
                                      {
                                          InnerInitialize(source);
                                      }
                             );
        }

        private static void WrappedInitialize<TView, TViewModel>(this ICustomDroidView<TView, TViewModel> source, Action innerInitializeMethod)
            where TView : View, IMvxBindingContextOwner where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            // The binding context must exist before DelayBind can queue work on it or bindings can
            // be created.
            source.CreateBindingContext();
            if (source.ViewModel<TView, TViewModel>() != null)
                innerInitializeMethod();
            else
                source.View<TView, TViewModel>().DelayBind(innerInitializeMethod);
        }

        private static void InnerInitialize<TView, TViewModel>(ICustomDroidView<TView, TViewModel> source)
            where TView : View, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            source.Initialize();
            InitializeBindings(source);
        }
        private static void InnerInitialize<TView, TViewModel>(ICustomConstraintLayout<TView, TViewModel> source)
            where TView : ConstraintLayout, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            source.Initialize();

            // Controls must be added before the constraints are cloned, or the constraint set
            // would not contain them.
            InitializeControls(source);
            InitializeConstraints(source);
            InitializeBindings(source);
        }


        private static void InitializeControls<TView, TViewModel>(this ICustomConstraintLayout<TView, TViewModel> source)
            where TView : ConstraintLayout, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            var view = source.View<TView, TViewModel>();

            // Null entries from CreateControls are skipped rather than added.
            foreach (var control in source.CreateControls(view.Context).Where(o => o != null))
                view.AddView(control);
        }

        private static void InitializeConstraints<TView, TViewModel>(this ICustomConstraintLayout<TView, TViewModel> source)
            where TView : ConstraintLayout, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            var view = source.View<TView, TViewModel>();
            var constraintSet = new ConstraintSet();
            // Clone copies the constraints of the layout's current children, so SetupConstraints
            // edits a set that already covers every added control.
            constraintSet.Clone(view);

            source.SetupConstraints(constraintSet);

            // ApplyTo writes the edited constraints back onto the children.
            constraintSet.ApplyTo(view);
        }

        private static void InitializeBindings<TView, TViewModel>(this ICustomDroidView<TView, TViewModel> source)
            where TView : View, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            // The binding set is typed to the concrete view and view model. SetupBindings only
            // registers bindings, and Apply activates them together.
            var bindingSet = source.View<TView, TViewModel>().CreateBindingSet<TView, TViewModel>();
            source.SetupBindings(bindingSet);
            bindingSet.Apply();
        }
    }
}
