/*
 * Non-generic bindable Android view that hands its data context to the binding context only while
 * it is attached to a window. Setting DataContext while detached stores the value in a cache and
 * leaves the binding context empty. Attaching restores the cached value, and detaching moves the
 * current value back into the cache. Disposal clears the bindings and drops the cache.
 */
using Android.Content;
using Android.Util;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    public class ViewBase : Android.Views.View, IMvxBindingContextOwner
    {
        /// <summary>
        /// Holds the data context while the view is detached, until the next attach restores it.
        /// </summary>
        private object _cachedDataContext;
        private bool _isAttachedToWindow;
        protected IMvxAndroidBindingContext AndroidBindingContext { get; private set; }

        public ViewBase(Context context) : base(context)
        {
            Initialize();
        }

        public ViewBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ViewBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        

        private void Initialize()
        {
            // Currently we are taking the binding context from the activity which contains it
            if (Context is IMvxLayoutInflaterHolder layoutInflaterHolder)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            _isAttachedToWindow = true;
            // Restores the cache only if nothing else was set in the meantime. For example, a
            // value assigned before the first attach is cached and then applied here.
            if (_cachedDataContext != null && DataContext == null)
            {
                DataContext = _cachedDataContext;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            // The order matters here. The flag is still true at this point, so assigning null
            // reaches the binding context instead of overwriting the cache with null.
            _cachedDataContext = DataContext;
            DataContext = null;
            base.OnDetachedFromWindow();
            _isAttachedToWindow = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ClearAllBindings();
                _cachedDataContext = null;
            }

            base.Dispose(disposing);
        }
        #region IMvxBindingContextOwner

        public IMvxBindingContext BindingContext
        {
            get => AndroidBindingContext;
            // The cast throws InvalidCastException if the assigned binding context is not an
            // IMvxAndroidBindingContext.
            set => AndroidBindingContext = (IMvxAndroidBindingContext)value;
        }

        [MvxSetToNullAfterBinding]
        public object DataContext
        {
            get => AndroidBindingContext.DataContext;
            set
            {
                if (_isAttachedToWindow)
                {
                    AndroidBindingContext.DataContext = value;
                }
                else
                {
                    _cachedDataContext = value;
                    AndroidBindingContext.DataContext = null;
                }
            }
        }
        #endregion
    }
}
