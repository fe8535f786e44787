/*
 * Card view that owns an MvvmCross binding context, so its child views can bind to whatever is
 * placed in DataContext. Every constructor creates that context with its own layout inflater,
 * disposing clears all bindings, and ViewModel gives the data context cast to T.
 */
using Android.Content;
using Android.Util;

using AndroidX.CardView.Widget;

using MvvmCross.Binding.BindingContext;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts
{
    public class GNCardView<T>
        : CardView, IMvxBindingContextOwner
    {
        public GNCardView(Context context)
            : base(context)
        {
            Initialize();
        }

        public GNCardView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public GNCardView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
        }

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared only on explicit disposal, before the base view releases
                // its resources.
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// The cast throws when DataContext holds an object that is not a T.
        /// </summary>
        protected T ViewModel => (T)DataContext;
    }
}
