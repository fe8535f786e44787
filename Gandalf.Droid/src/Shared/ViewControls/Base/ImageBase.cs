/*
 * Base class for image views whose properties are bound to a view model through MvvmCross fluent
 * bindings. Each constructor builds a binding context from the view's Context, then either binds
 * at once or defers binding until a data context arrives. The subclass supplies the actual
 * bindings in OnPrepareControl. DataContext reads and writes straight through to that binding
 * context, and disposal clears the bindings it holds.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Gandalf.Helpers;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    /// <summary>
    /// TControl must be the concrete subclass itself, so the binding set is typed against that
    /// subclass's properties and against TViewModel.
    /// </summary>
    public abstract class ImageBase<TControl, TViewModel> : Android.Widget.ImageView, IMvxBindingContextOwner
        where TControl : ImageBase<TControl, TViewModel>
        where TViewModel : MvxViewModel
    {
        protected abstract void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected ImageBase(Context context) : base(context)
        {
            Init(context);
        }

        protected ImageBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        protected ImageBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        /// <summary>
        /// The inflater-holder choice is made on the view's Context property, not on the context
        /// argument.
        /// </summary>
        public void Init(Context context)
        {
            // Currently we are taking the binding context from the activity which contains it
            if (Context is IMvxLayoutInflaterHolder layoutInflaterHolder)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            ExceptionHelper.CatchAll(() =>
            {
                // A data context that is already present binds immediately. Otherwise DelayBind
                // queues Bind on the binding context, which runs it once a data context is set.
                if (DataContext != null)
                    Bind();
                else
                    this.DelayBind(Bind);
            });
        }

        private void Bind()
        {
            // The cast lets MvvmCross build a binding set whose target type is the concrete
            // control.
            var set = ((TControl)this).CreateBindingSet<TControl, TViewModel>();
            OnPrepareControl(set);
            set.Apply();
        }

        #region MVX Binding Context
        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing happens only on explicit disposal, not on the finalizer path, because
                // the binding context is a managed object.
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns null when no data context is set, and throws InvalidCastException if an object
        /// of another type was assigned.
        /// </summary>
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
