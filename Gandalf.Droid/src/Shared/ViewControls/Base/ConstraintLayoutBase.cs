using Android.Content;
using Android.Util;
using Java.Lang;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;
using System.Linq.Expressions;
using Gandalf.Helpers;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Logging;
namespace Gandalf.Droid.Shared.ViewControls.Base
{
    /// <summary>
    /// - The ConstraintLayoutBase adds provides basic functionality for Views that are based on AndroidX.ConstraintLayouts.
    /// - Initialize binding : 
    /// It also provides the abstract method OnPrepareControl where you can setup the bindings.
    /// </summary>
    public abstract class ConstraintLayoutBase<TControl, TViewModel> : ConstraintLayout, IMvxBindingContextOwner where TControl : ConstraintLayoutBase<TControl, TViewModel>
                                                                                                             where TViewModel : MvxViewModel
    {
        #region constructors
        protected ConstraintLayoutBase(Context context) : base(context) {
            Initialize();
        }

        protected ConstraintLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize();
        }

        protected ConstraintLayoutBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize();
        }
        #endregion

        #region public API
        public IMvxBindingContext BindingContext { get; set; }

        protected TViewModel ViewModel => (TViewModel)DataContext;

        [MvxSetToNullAfterBinding]
        public virtual object DataContext {
            get {
                return BindingContext.DataContext;
            }
            set {
                BindingContext.DataContext = value;
            }
        }
        #endregion

        #region protected API

        protected void Bind() {
            var set = (this as TControl).CreateBindingSet<TControl, TViewModel>();
            OnPrepareControl(set);
            set.Apply();
            OnApplyCalled();
        }


        protected virtual void OnMeasure(MeasureSpecContainer measureSpecContainer) {
            base.OnMeasure(measureSpecContainer.WidthMeasureSpec, measureSpecContainer.HeightMeasureSpec);
        }

        /// <summary>
        /// This method is called when the Apply so binding when the set is Applied.
        /// Subclass this when you want to do some specific behaviour after the binding is done
        /// </summary>
        protected virtual void OnApplyCalled() {
        }
        #endregion

        #region private API
        private void Initialize() {
            SetupBinding();
        }

        //To make it simpler attach the bind to this view and clear it when the view is removed.
        private void SetupBinding() {
            var layoutInflaterHolder = Context as IMvxLayoutInflaterHolder;
            if (layoutInflaterHolder != null)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            // If no DataContext is set yet, binding waits until one is assigned. Errors here are
            // caught so they cannot crash the view while it is being built.
            ExceptionHelper.CatchAll(() => {
                if (DataContext != null) {
                    Bind();
                } else {
                    this.DelayBind(Bind);
                }
            });
        }

        protected abstract void OnPrepareControl(MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        #endregion

        #region IDisposable

        /// <summary>
        /// Bindings are cleared only on an explicit Dispose, not when Java finalizes the object.
        /// </summary>
        protected override void Dispose(bool disposing) {

            if (disposing) {
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
