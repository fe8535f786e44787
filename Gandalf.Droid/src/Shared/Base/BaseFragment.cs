/*
 * Inflates each subclass's layout through MvvmCross binding and paints its root with the light
 * theme's page background colour before returning it as the fragment's view.
 */
using Android.OS;
using Android.Views;
using Gandalf.Droid.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using UIColors = Gandalf.Constants.UIColors;

namespace Gandalf.Droid.Shared.Base
{
    public abstract class BaseFragment : MvxFragment
    {
        /// <summary>
        /// The layout resource each subclass must supply; it is read on every OnCreateView.
        /// </summary>
        protected abstract int ResourceLayoutId { get; }
        protected BaseFragment() {}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with a null parent, so it is not attached to the container
            // here and the returned view is the one shown.
            var view = this.BindingInflate(ResourceLayoutId, null);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.PageStyle.PageBackgroundColor.ToDroidColor());
           
            return view;
        }
    }
}
