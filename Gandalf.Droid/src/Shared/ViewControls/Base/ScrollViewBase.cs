/*
 * Base class for scroll views bound to a view model through MvvmCross fluent bindings. Every
 * constructor calls Initialize. Initialize creates the binding context from the view's Context and
 * either binds straight away or defers Bind until a data context is assigned. The subclass adds
 * its bindings in OnPrepareControl. Explicit disposal clears every binding the context holds.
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
    public abstract class ScrollViewBase<TControl, TViewModel> : Android.Widget.ScrollView, IMvxBindingContextOwner
        where TControl : ScrollViewBase<TControl, TViewModel>
        where TViewModel : MvxViewModel
    {
        protected abstract void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected ScrollViewBase(Context context) : base(context)
        {
            Initialize();
        }

        protected ScrollViewBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected ScrollViewBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// When the Context implements IMvxLayoutInflaterHolder, its inflater is reused. Otherwise
        /// a new MvxLayoutInflater over the same Context is wrapped, so the binding context has an
        /// inflater in either case.
        /// </summary>
        private void Initialize()
        {
            // Currently we are taking the binding context from the activity which contains it
            if (Context is IMvxLayoutInflaterHolder layoutInflaterHolder)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            ExceptionHelper.CatchAll(() =>
            {
                // DelayBind queues Bind on the binding context, which runs it when a data context
                // is later set.
                if (DataContext != null)
                    Bind();
                else
                    this.DelayBind(Bind);
            });
        }

        private void Bind()
        {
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
        /// Assigning this after construction is what releases a Bind that was deferred during
        /// Initialize.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
        #endregion
    }
}
