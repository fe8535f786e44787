/*
 * Base class for linear layouts bound to a view model through MvvmCross fluent bindings. The
 * constructors route through Initialize to SetupBinding. SetupBinding creates the binding context
 * from the view's Context and either binds at once or defers until a data context is set. Bind
 * lets the subclass describe its bindings in OnPrepareControl, applies them, and then calls the
 * OnApplyCalled hook.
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
    public abstract class LinearLayoutBase<TControl, TViewModel> : Android.Widget.LinearLayout, IMvxBindingContextOwner
        where TControl : LinearLayoutBase<TControl, TViewModel>
        where TViewModel : MvxViewModel
    {
        protected abstract void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected LinearLayoutBase(Context context) : base(context)
        {
            Initialize();
        }

        protected LinearLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected LinearLayoutBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetupBinding();
        }

        /// <summary>
        /// When the Context implements IMvxLayoutInflaterHolder, its inflater is shared. Otherwise
        /// a new MvxLayoutInflater over the same Context is wrapped.
        /// </summary>
        private void SetupBinding()
        {
            // Currently we are taking the binding context from the activity which contains it
            if (Context is IMvxLayoutInflaterHolder layoutInflaterHolder)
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

        /// <summary>
        /// Protected so that subclasses can call it. OnApplyCalled runs only after Apply has
        /// registered the bindings, so overrides can rely on them being in place.
        /// </summary>
        protected void Bind()
        {
            var set = ((TControl)this).CreateBindingSet<TControl, TViewModel>();
            OnPrepareControl(set);
            set.Apply();

            OnApplyCalled();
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
        /// Returns null when no data context is set; if an object of another type was assigned, the
        /// cast throws.
        /// </summary>
        protected TViewModel ViewModel => (TViewModel)DataContext;

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// This overload takes a MeasureSpecContainer. The default hands the container's packed
        /// WidthMeasureSpec and HeightMeasureSpec unchanged to LinearLayout's own measurement.
        /// </summary>
        protected virtual void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            base.OnMeasure(measureSpecContainer.WidthMeasureSpec, measureSpecContainer.HeightMeasureSpec);
        }

        /// <summary>
        /// Empty hook called at the end of each Bind. Override it for setup that needs the applied
        /// bindings.
        /// </summary>
        protected virtual void OnApplyCalled()
        {

        }

        #endregion
    }
}
