/*
 * Sets up a vertical RecyclerView for menus that binds itself to a MenuViewModel. Initialize
 * installs a guarded linear layout manager, a MenuTemplateSelector that maps view-model types to
 * row layouts, a MenuListAdapter and the view's own binding context. It then defers binding Groups
 * to ItemsSource and MenuItemClick to ItemClick until a DataContext arrives, and adds a divider
 * decoration. DataContext reads and writes through BindingContext, whose bindings Dispose clears.
 */
using Android.Content;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.Extensions;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.DroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;
using MvvmCross.ViewModels;
using Gandalf.Droid.Shared.Adapters.SectionList;

namespace Gandalf.Droid.Shared.ViewControls.MenuList
{
    /// <summary>
    /// The Register name lets Android layout XML and Java code refer to this managed class.
    /// </summary>
    [Register("gandalf.droid.shared.viewcontrols.menulist.MenuListLayout")]
    public class MenuListLayout : MvxRecyclerView, IMvxBindingContextOwner
    {
        public MenuListLayout(Context context) : base(context, null)
        {
            Initialize();
        }

        public MenuListLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        void Initialize()
        {
            //Set layoutManager
            var layoutManager = new MvxGuardedLinearLayoutManager(Context)
                                            {
                                                Orientation = LinearLayoutManager.Vertical,
                                                ReverseLayout = false
                                            };
            SetLayoutManager(layoutManager);
            VerticalFadingEdgeEnabled = true;

            // GetItemViewType returns the layout of the first key, in enumeration order, that the
            // item is an instance of. Two view-model types share the simple layout. The second
            // argument makes the group layout the view type that counts as a header.
            var templateSelector = new MenuTemplateSelector(new System.Collections.Generic.Dictionary<System.Type, int>
                                                                {
                                                                    { typeof(MenuItemGroupViewModel), Resource.Layout.menu_group_item },
                                                                    { typeof(MenuItemSwitchViewModel), Resource.Layout.menu_switch_item },
                                                                    { typeof(ActivityMenuItemViewModel), Resource.Layout.menu_activity_item },
                                                                    { typeof(MenuItemViewModel), Resource.Layout.menu_simple_item },
                                                                    { typeof(MenuSimpleItemViewModel), Resource.Layout.menu_simple_item },
                                                                }, Resource.Layout.menu_group_item);
            ItemTemplateSelector = templateSelector;

            Adapter = new MenuListAdapter();

            // Gives the list its own binding context, which DataContext, DelayBind and Dispose all
            // rely on.
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            // DelayBind waits until DataContext is set before creating these bindings, so Groups
            // and MenuItemClick are read from the real MenuViewModel.
            this.DelayBind(() =>
            {
                this.SetupBindingsAndApply<MenuListLayout, MenuViewModel>(set =>
                {
                    set.Bind().For(v => v.ItemsSource).To(vm => vm.Groups);
                    set.Bind().For(v => v.ItemClick).To(vm => vm.MenuItemClick);                
                }
            );
            });

            SetDivider();
        }

        void SetDivider()
        {
            // Uses the stock DividerItemDecoration with a rectangle-shaped divider drawable. Every
            // child, header or not, gets a divider and the space for it.
            var divider = new AndroidX.RecyclerView.Widget.DividerItemDecoration(Context, LinearLayoutManager.Vertical);

            divider.Drawable = new ListDividerDrawable.DividerDrawable(Context) { Shape = new RectShape() };
            AddItemDecoration(divider);
        }

        /// <summary>
        /// Reporting a solid background color lets Android paint the vertical fading edge with this
        /// color instead of drawing through a separate layer.
        /// </summary>
        public override int SolidColor => SharedThemeManager.LightTheme.Divider.ToDroidColor().ToArgb();

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared only on managed disposal, and before the base view is
                // disposed.
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// MvxSetToNullAfterBinding makes MvvmCross set this property to null when the bindings are
        /// torn down.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get
            {
                return BindingContext.DataContext;
            }
            set
            {
                BindingContext.DataContext = value;
            }
        }
    }
}
