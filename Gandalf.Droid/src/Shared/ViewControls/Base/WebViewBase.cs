/*
 * Base class for web views bound to a view model through MvvmCross fluent bindings. Init runs from
 * every constructor. It builds the binding context from the view's Context, then binds immediately
 * if a data context exists or defers Bind until one is set. The subclass declares its bindings in
 * OnPrepareControl. Explicit disposal clears the bindings.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Webkit;
using Gandalf.Helpers;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    public abstract class WebViewBase<TControl, TViewModel> : WebView, IMvxBindingContextOwner
        where TControl : WebViewBase<TControl, TViewModel>
        where TViewModel : MvxViewModel
    {
        protected abstract void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected WebViewBase(Context context) : base(context)
        {
            Init(context);
        }

        protected WebViewBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        protected WebViewBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        /// <summary>
        /// The inflater-holder test looks at the context argument, but both binding contexts are
        /// built over the Context property. The two are the same object when Init is called from a
        /// constructor.
        /// </summary>
        public void Init(Context context)
        {
            // Currently we are taking the binding context from the activity which contains it
            if (context is IMvxLayoutInflaterHolder layoutInflaterHolder)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            ExceptionHelper.CatchAll(() =>
            {
                if (DataContext != null)
                    Bind();
                else
                    this.DelayBind(Bind);
            });
        }
        private void Bind()
        {
            // Casting to TControl gives the binding set the concrete control type, so
            // OnPrepareControl can bind to subclass properties.
            var set = ((TControl)this).CreateBindingSet<TControl, TViewModel>();
            OnPrepareControl(set);
            set.Apply();
        }

        #region MVX Binding Context
        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            // Clearing happens only on explicit disposal; the finalizer path skips it.
            if (disposing)
                BindingContext.ClearAllBindings();


            base.Dispose(disposing);
        }

        protected TViewModel ViewModel => (TViewModel)DataContext;

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
        #endregion
    }
}
