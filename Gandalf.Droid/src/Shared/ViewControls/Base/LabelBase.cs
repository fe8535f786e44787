/*
 * Base class for text views bound to a view model through MvvmCross fluent bindings. Construction
 * creates a binding context from the view's Context and always defers binding with DelayBind, so
 * the subclass's OnPrepareControl runs only after a data context is assigned. DataContext forwards
 * to the binding context, and disposal clears its bindings.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Gandalf.Helpers;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    public abstract class LabelBase<TControl, TViewModel> : Android.Widget.TextView, IMvxBindingContextOwner
        where TControl : LabelBase<TControl, TViewModel>
        where TViewModel : MvxViewModel
    {
        protected abstract void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected LabelBase(Context context) : base(context)
        {
            Init(context);
        }

        protected LabelBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        protected LabelBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        /// <summary>
        /// The inflater holder is tested on the context argument, while both binding contexts are
        /// created over the Context property.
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
                // This class has no immediate-bind branch. Bind always waits in the binding
                // context's delayed queue until DataContext is assigned.
                this.DelayBind(Bind);
            });
        }

        private void Bind()
        {
            // Builds a binding set that targets the concrete control type and lets the subclass
            // add its bindings; Apply then activates them against the current data context.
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
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads and writes go straight to the binding context, so setting this is what releases
        /// the deferred Bind.
        /// </summary>
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        #endregion
    }
}
