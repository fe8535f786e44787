/*
 * Linear layout that owns an MvvmCross binding context, so its content can be bound to whatever is
 * placed in DataContext. All three constructors share Initialize, which builds an Android binding
 * context backed by a new layout inflater. Disposing the view clears every binding before base
 * cleanup runs. The generic subclass adds a ViewModel property that casts DataContext to its type
 * argument.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Attributes;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts
{
    public class GNLinearLayout
        : LinearLayout, IMvxBindingContextOwner
    {
        public GNLinearLayout(Context context)
            : base(context)
        {
            Initialize();
        }

        public GNLinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public GNLinearLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            this.CreateBindingContext();
        }

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bindings are cleared only on explicit disposal, before the base class releases the
        /// native view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// When its binding is cleared, MvvmCross sets this property back to null, which releases
        /// the source object.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
    }

    public class GNLinearLayout<TViewModel>
        : GNLinearLayout
    {
        public GNLinearLayout(Context context)
            : base(context)
        {
        }

        public GNLinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public GNLinearLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Throws when DataContext holds an object that is not a TViewModel.
        /// </summary>
        protected TViewModel ViewModel => (TViewModel)DataContext;
    }
}
