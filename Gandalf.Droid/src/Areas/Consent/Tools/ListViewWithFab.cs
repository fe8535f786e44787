/*
 * Lays a floating button over the bottom end corner of a bound list of page elements; tapping the
 * button scrolls the list down. A ConsentWebViewHelper, set as the scroll listener, writes
 * IsScrollNecesarry and IsScrollAtBottom into the view model. Bindings carry those values back
 * into this view's properties, and their setters recompute whether the button is visible.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content.Resources;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using ViewGroupExtensions = Gandalf.Droid.ViewGroupExtensions;

namespace Gandalf.Droid.Areas.Consent.Tools
{
    public class ListViewWithFab : FrameLayoutBase<ListViewWithFab, PageViewModelBase>
    {
        readonly MvxListView ListView;
        readonly Android.Widget.ImageView Fab;
        bool _isScrollNecesarry;
        bool _isScrollAtBottom;

        public ListViewWithFab(Context context) : base(context)
        {
            this.AddFrameLayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);

            // The list is added before the button, so the button is drawn on top of it.
            ListView = (MvxListView)RosListHelper.GenerateListView(context, (IMvxAndroidBindingContext)BindingContext, null, null);
            this.AddView(ListView);

            Fab = this.InitAndAdd<Android.Widget.ImageView>();
            var buttonDrawable = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.loudness_plus_button, null);
            var buttonDrawablePressed = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.icon_selected_intensity_neutral_large, null);
            Fab.SetImageDrawable(StateListDrawableFactory.CreatePressedList(buttonDrawable, buttonDrawablePressed));
            Fab.Click += (sender, e) => {
                // Scrolling by int.MaxValue pixels over 400 ms moves the list as far down as it
                // goes. Taps do nothing while the list holds no web view.
                if (ListView.FindWebViewInList() != null)
                    ListView.SmoothScrollBy(int.MaxValue, 400);
            };

            SetupLayouts();
        }

        void SetupLayouts()
        {
            ListView.AddFrameLayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);

            // The 16-unit margin is converted to pixels and applied on all four sides of the
            // button, which is aligned to the bottom end.
            int marginPx = base.Context.GetPxValue(16);
            Fab.AddFrameLayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent).AppendGravity(Android.Views.GravityFlags.End | Android.Views.GravityFlags.Bottom).AppendMargins(marginPx, marginPx, marginPx, marginPx);
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<ListViewWithFab, PageViewModelBase> set)
        {
            set.Bind(ListView).For(v => v.ItemsSource).To(vm => vm.PageElements);

            set.Bind().For(v => v.IsScrollAtBottom).To(vm => vm.IsScrollAtBottom);
            set.Bind().For(v => v.IsScrollNecesarry).To(vm => vm.IsScrollNecesarry);

            // The helper receives the current ViewModel and writes scroll state straight into it.
            // It is also exposed through the ConsentWebViewHelper property.
            ConsentWebViewHelper = new ConsentWebViewHelper(ViewModel);
            ListView.SetOnScrollListener(ConsentWebViewHelper);
        }

        private void UpdateFabVisibility()
        {
            if (ViewModel != null)
            {
                // The button shows only when the content needs scrolling and the end has not been
                // reached. Invisible, unlike Gone, keeps the button's layout space. Nothing is
                // updated while ViewModel is null.
                Fab.Visibility = IsScrollNecesarry && !IsScrollAtBottom ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
            }
        }

        public bool IsScrollNecesarry
        {
            get => _isScrollNecesarry;
            set
            {
                _isScrollNecesarry = value;
                UpdateFabVisibility();
            }
        }

        public bool IsScrollAtBottom
        {
            get => _isScrollAtBottom;
            set
            {
                _isScrollAtBottom = value;
                UpdateFabVisibility();
            }
        }

        public ConsentWebViewHelper ConsentWebViewHelper { get; private set; }
    }
}
