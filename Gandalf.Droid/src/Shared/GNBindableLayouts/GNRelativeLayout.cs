/*
 * A RelativeLayout that owns an MvvmCross binding context, so bindings can target it and its
 * DataContext. Each constructor calls Initialize, which creates the context only when the hosting
 * Context can supply a binding-aware layout inflater. DataContext reads and writes through that
 * context, and Dispose clears its bindings. The generic subclass adds a typed view of the same
 * DataContext.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

using MvvmCross.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Attributes;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts
{
    public class GNRelativeLayout
        : RelativeLayout, IMvxBindingContextOwner
    {
        /// <summary>
        /// All three constructors run Initialize, so the view gets the same binding setup whether
        /// it is built in code or inflated from XML.
        /// </summary>
        public GNRelativeLayout(Context context)
            : base(context)
        {
            Initialize();
        }

        public GNRelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public GNRelativeLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // A binding context is created only when Context is an inflater holder. Otherwise
            // BindingContext stays null.
            if (Context is IMvxLayoutInflaterHolder holder)
                BindingContext = new MvxAndroidBindingContext(Context, holder);
        }

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            // Bindings are cleared only on an explicit dispose, not when the finalizer calls this
            // with false.
            if (disposing)
            {
                BindingContext?.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// MvvmCross resets this to null when the binding is torn down.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            // The null-conditional makes the getter return null when no binding context was
            // created.
            get => BindingContext?.DataContext;
            set
            {
                // Without a binding context the value is dropped, so the getter keeps returning
                // null.
                if (BindingContext != null)
                    BindingContext.DataContext = value;
            }
        }
    }

    public class GNRelativeLayout<TViewModel>
        : GNRelativeLayout
        where TViewModel : class, IMvxViewModel
    {
        public GNRelativeLayout(Context context)
            : base(context)
        {
        }

        public GNRelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public GNRelativeLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// A null DataContext gives null, while an object that is not a TViewModel throws
        /// InvalidCastException.
        /// </summary>
        protected TViewModel ViewModel => (TViewModel)DataContext;
    }
}
