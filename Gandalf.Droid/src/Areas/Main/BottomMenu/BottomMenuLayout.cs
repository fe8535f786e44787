/*
 * Lays out a bottom navigation bar of four equal-width tabs under a 1dp border, with a demo label
 * sitting on the bar's top edge above the last tab. A click, or `SetSelectedTabIndex`, marks
 * exactly one tab selected, recolours the bar and the hosting window from that tab's theme, and
 * raises `TabItemClickedEvent`. Badges are driven by MvvmCross bindings to the `MainViewModel`
 * given through `DataContext`: the delayed bindings wait for that context, then the connectivity
 * badge is refreshed on every `ConnectivityUpdated` event. The selected index is saved in a
 * `Bundle`, and restoring it reselects the tab. `BottomMenuTab` stacks an icon above a label and
 * places a badge on the icon's corner.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Droid.Areas.Main.BottomMenu
{
    /// <summary>
    /// This exposes the class to Android under this Java class name.
    /// </summary>
    [Register("gandalf.droid.areas.main.bottommenu.BottomMenuLayout")]
    public class BottomMenuLayout : ViewGroup, IMvxBindingContextOwner
    {
        /// <summary>
        /// These are the `Bundle` keys used by `OnSaveInstanceState` and `OnRestoreInstanceState`.
        /// </summary>
        private const string SelectedTabViewState = "selected_tab_view_state";
        private const string BaseViewState = "base_view_state";

        public event EventHandler<TabItemClicEventArgs> TabItemClickedEvent;
        /// <summary>
        /// `Bind` assigns the connectivity and personal badges one shared instance, so flashing set
        /// for one applies to the other.
        /// </summary>
        private ViewModels.UpdatesAndRequests.BadgeViewModel connectivityBadgeViewModel;
        private ViewModels.UpdatesAndRequests.BadgeViewModel chargingBadgeViewModel;
        private ViewModels.UpdatesAndRequests.BadgeViewModel myBrandBadgeViewModel;
        private View _topBorder;
        private DemoLabelView _demoLabelView;
        private int _topBorderHeight;
        private int _bottomPadding;
        /// <summary>
        /// This starts at 48dp, can grow in `OnMeasure` and is never reduced.
        /// </summary>
        private int _defaultHeight;
        /// <summary>
        /// This is the target of the flashing binding in `Bind`.
        /// </summary>
        private bool _isFlashing;

        public BottomMenuLayout(Context context) : base(context)
        {
            Initialize();
        }

        public BottomMenuLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public BottomMenuLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // These convert dp to pixels; at a density of 3, this gives 3px for the border and
            // 144px for the default height.
            _topBorderHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);
            _defaultHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Context.Resources.DisplayMetrics);
            _bottomPadding = Context.GetPxValue(3);
            HomeTab = this.InitAndAdd<BottomMenuTab>(Resource.Id.home_tab);
            ConnectivityTab = this.InitAndAdd<BottomMenuTab>(Resource.Id.connectivity_tab);
            PersonalTab = this.InitAndAdd<BottomMenuTab>(Resource.Id.personal_tab);
            MoreTab = this.InitAndAdd<BottomMenuTab>(Resource.Id.more_tab);
            _topBorder = this.InitAndAdd<View>();
            _demoLabelView = this.InitAndAdd<DemoLabelView>();
            // The demo label gets its own view model, separate from the bar's `DataContext`.
            _demoLabelView.DataContext = new ViewModels.DemoModeViewModel();
            _demoLabelView.SetTestIdentifier(UITestIDs.SettingsDemoModeTabIndicator);

            // This runs after the tabs exist, since `SetupTabs` configures them and `Bind` needs
            // `ConnectivityTab` and `PersonalTab`.
            SetupTabs();
        }

        private void SetupTabs()
        {
            // Tab indices 0 to 3 must match the order checked in `ToggleSelected` and the cases in
            // `SetSelectedTabIndex`.
            HomeTab.SetupTab(Resource.Drawable.menu_home, new StringsIds("TabBarHomeTitle"));
            HomeTab.Click += TabBarItemClick;
            HomeTab.TabIndex = 0;
            // The first two tabs use the dark theme and the last two the light one;
            // `ToggleSelected` recolours the whole bar from the chosen tab's theme.
            HomeTab.ColorTheme = ColorStyles.SharedDark;
            HomeTab.Selected = true;

            ConnectivityTab.SetupTab(Resource.Drawable.menu_connectivity, new StringsIds("TabBarStatusTitle"));
            ConnectivityTab.TabIndex = 1;
            ConnectivityTab.ColorTheme = ColorStyles.SharedDark;
            ConnectivityTab.Click += TabBarItemClick;

            PersonalTab.SetupTab(Resource.Drawable.menu_personal, new StringsIds("TabBarPersonalTitle"));
            PersonalTab.TabIndex = 2;
            PersonalTab.ColorTheme = ColorStyles.Shared;
            PersonalTab.Click += TabBarItemClick;

            MoreTab.SetupTab(Resource.Drawable.menu_more, new StringsIds("TabBarMoreTitle"));
            MoreTab.TabIndex = 3;
            MoreTab.ColorTheme = ColorStyles.Shared;
            MoreTab.Click += TabBarItemClick;

            // The initial colours match the Home tab, which starts selected with index 0.
            SetupColors(ColorStyles.SharedDark);
            SelectedTabIndex = 0;
            Bind();
        }

        private void Bind()
        {
            // The chained assignment makes the connectivity and brand badge fields reference the
            // same view model.
            connectivityBadgeViewModel = myBrandBadgeViewModel = new ViewModels.UpdatesAndRequests.BadgeViewModel()
            {
                BackgroundColor = SharedThemeManager.DarkTheme.Alert,
                Text = new ViewModels.Common.LabelViewModel()
                {
                    Text = new StringsIds(UITestIDs.NoticeBottomMenu, "!"),
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.Badge
                }
            };

            chargingBadgeViewModel = new ViewModels.UpdatesAndRequests.BadgeViewModel()
            {
                Icon = "menu_battery_charge_s",
                BackgroundColor = SharedThemeManager.DarkTheme.Success
            };

            // `BindingContext` is created here, in the constructor path, so the `DataContext`
            // property can be used from then on.
            var bindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            BindingContext = bindingContext;
            // MvvmCross runs these actions once a data context is set, so `ViewModel` is available
            // inside them.
            this.DelayBind(() =>
            {
                this.CreateBinding()
                    .For(v => v.MyBrandNameBadgeCount)
                    .To((MainViewModel vm) => vm.MyBrandNameBadge)
                    .Apply();
                
                this.CreateBinding()
              .For(v => v._isFlashing)
              .To((ViewModels.UpdatesAndRequests.BadgeViewModel vm) => vm.IsFlashing);
                
                // This shows the current connectivity state before any update event arrives.
                UpdateBadge();
        
                // This subscription is removed in `Dispose`.
                ViewModel.Connectivity.ConnectivityUpdated += ConnectivityUpdated;
            });
        }

        private void ConnectivityUpdated(object sender, EventArgs e)
        {
            UpdateBadge();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            // Integer division drops the remainder: for a width of 1081, each tab is 270 wide and
            // 1px stays unused.
            var sectionWidth = width / 4;

            HomeTab.Measure(MeasureSpec.MakeMeasureSpec(sectionWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(_defaultHeight, MeasureSpecMode.Unspecified));
            ConnectivityTab.Measure(MeasureSpec.MakeMeasureSpec(sectionWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(_defaultHeight, MeasureSpecMode.Unspecified));
            PersonalTab.Measure(MeasureSpec.MakeMeasureSpec(sectionWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(_defaultHeight, MeasureSpecMode.Unspecified));
            MoreTab.Measure(MeasureSpec.MakeMeasureSpec(sectionWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(_defaultHeight, MeasureSpecMode.Unspecified));
            // `AtMost` lets the demo label size to its content but no wider than the bar.
            _demoLabelView.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(_defaultHeight, MeasureSpecMode.Unspecified));
            _topBorder.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(_topBorderHeight, MeasureSpecMode.Exactly));

            // Tallest tab of 150 with padding 9 and default 144: since 150 > 135, the height
            // becomes 159 and stays at that value afterwards.
            var maxHeight = new[] { HomeTab.MeasuredHeight, ConnectivityTab.MeasuredHeight, PersonalTab.MeasuredHeight, MoreTab.MeasuredHeight }.Max();
            if (maxHeight > _defaultHeight - _bottomPadding)
            {
                _defaultHeight = maxHeight + _bottomPadding;
            }

            SetMeasuredDimension(width, _defaultHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Tabs stop `_bottomPadding` above the bar's bottom, leaving an empty strip below
            // them.
            var bottom = MeasuredHeight - _bottomPadding;

            _topBorder.Layout(0, 0, MeasuredWidth, _topBorder.MeasuredHeight);

            var tabWidth = MeasuredWidth / 4;

            HomeTab.Layout(0, 0, tabWidth, bottom);
            ConnectivityTab.Layout(tabWidth, 0, tabWidth * 2, bottom);
            PersonalTab.Layout(tabWidth * 2, 0, tabWidth * 3, bottom);
            MoreTab.Layout(tabWidth * 3, 0, tabWidth * 4, bottom);
            // The label is vertically centred on the bar's top edge, so half of it sits above y=0.
            var demoTop = -_demoLabelView.MeasuredHeight / 2;
            var demoBottom = _demoLabelView.MeasuredHeight / 2;
            // Width 1080 gives `tabWidth` 270 and a centre of 945; a label 200 wide spans 845 to
            // 1045 unless its right edge passes `r`, in which case it is pushed flush right.
            var demoCenter = MeasuredWidth - (tabWidth / 2);
            var demoLeft = demoCenter - _demoLabelView.MeasuredWidth / 2;
            var demoRight = demoCenter + _demoLabelView.MeasuredWidth / 2;
            if (demoRight > r)
            {
                demoLeft = MeasuredWidth - _demoLabelView.MeasuredWidth;
                demoRight = r;
            }
            _demoLabelView.Layout(demoLeft, demoTop, demoRight, demoBottom);
        }

        private void TabBarItemClick(object sender, EventArgs e)
        {
            // Without subscribers, a click changes nothing, not even the selection.
            if (TabItemClickedEvent is null)
            {
                return;
            }

            var tabSender = sender as BottomMenuTab;
            // Clicking the tab that is already selected is ignored.
            if (SelectedTabIndex == tabSender.TabIndex)
            {
                return;
            }

            SelectedTabIndex = tabSender.TabIndex;
            ToggleSelected(sender as BottomMenuTab);
            TabItemClickedEvent.Raise(sender, new TabItemClicEventArgs() { ItemIndex = SelectedTabIndex });
        }

        private void ToggleSelected(BottomMenuTab tab)
        {
            // Exactly one tab ends up selected, and the index is derived again from those flags.
            HomeTab.Selected = tab == HomeTab;
            ConnectivityTab.Selected = tab == ConnectivityTab;
            PersonalTab.Selected = tab == PersonalTab;
            MoreTab.Selected = tab == MoreTab;
            if (HomeTab.Selected)
            {
                SelectedTabIndex = 0;
            }
            else if (ConnectivityTab.Selected)
            {
                SelectedTabIndex = 1;
            }
            else if (PersonalTab.Selected)
            {
                SelectedTabIndex = 2;
            }
            else if (MoreTab.Selected)
            {
                SelectedTabIndex = 3;
            }
            
            // The bar takes the clicked tab's theme: dark for Home and Connectivity, light for
            // Personal and More.
            SetupColors(tab.ColorTheme);
        }

        private void SetupColors(ColorStyles colorStyles)
        {
            HomeTab.SetupColors(colorStyles);
            ConnectivityTab.SetupColors(colorStyles);
            PersonalTab.SetupColors(colorStyles);
            MoreTab.SetupColors(colorStyles);
            var theme = SharedThemeManager.GetTheme(colorStyles);
            _topBorder.SetBackgroundColor(theme.Divider.ToDroidColor());
            SetBackgroundColor(theme.Background2.ToDroidColor());

            // The window background changes only when the bar is hosted directly in
            // `MainActivity`.
            var activity = Context as MainActivity;
            if (activity is null)
            {
                return;
            }

            if (colorStyles == ColorStyles.Shared)
            {
                activity.Window.DecorView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            }
            else
            {
                activity.Window.DecorView.SetBackgroundResource(Resource.Drawable.splash_background);
            }
        }

        /// <summary>
        /// Each call adds another long-press handler to the Connectivity tab.
        /// </summary>
        public void SetupShowTestPages(Action showTesPages)
        {
            ConnectivityTab.LongClick += (sender, e) =>
            {
                showTesPages();
            };
        }

        private void UpdateBadge()
        {
            if (ConnectivityTab is null)
            {
                return;
            }
            // Charging takes precedence: the charging badge is shown and the method returns before
            // the flashing flag is updated.
            if (ViewModel.Connectivity.ShowCharging)
            {
                ConnectivityTab.UpdateBadge(chargingBadgeViewModel, ViewModel.Connectivity.ShowCharging);
                return;
            }
            ConnectivityTab.UpdateBadge(connectivityBadgeViewModel, ViewModel.Connectivity.IsThereSomethingWrong());
           
            // The tab reads `IsFlashing` inside `UpdateBadge`, so a value set here takes effect on
            // the next call.
            connectivityBadgeViewModel.IsFlashing = ViewModel.Connectivity.BadgeShouldBeFlashing();
        }

        public BottomMenuTab HomeTab { get; private set; }
        public BottomMenuTab ConnectivityTab { get; private set; }
        public BottomMenuTab PersonalTab { get; private set; }
        public BottomMenuTab MoreTab { get; private set; }
        /// <summary>
        /// As a binding target, the setter only checks whether a value exists; a count of 0 still
        /// shows the badge.
        /// </summary>
        public int? MyBrandNameBadgeCount
        {
            get => ViewModel?.MyBrandNameBadge;
            set
            {
                if (!value.HasValue)
                {
                    PersonalTab.UpdateBadge(myBrandBadgeViewModel, false);
                    return;
                }

                PersonalTab.UpdateBadge(myBrandBadgeViewModel, true);
            }
        }
        public int SelectedTabIndex { get; private set; }

        /// <summary>
        /// Unlike a click, this raises the event even when the index is unchanged; values outside 0
        /// to 3 are ignored.
        /// </summary>
        public void SetSelectedTabIndex(int currentTabIndex)
        {
            switch (currentTabIndex)
            {
                case 0:
                    SelectedTabIndex = 0;
                    ToggleSelected(HomeTab);
                    TabItemClickedEvent.Raise(HomeTab, new TabItemClicEventArgs() { ItemIndex = SelectedTabIndex });
                    break;
                case 1:
                    SelectedTabIndex = 1;
                    ToggleSelected(ConnectivityTab);
                    TabItemClickedEvent.Raise(ConnectivityTab, new TabItemClicEventArgs() { ItemIndex = SelectedTabIndex });
                    break;
                case 2:
                    SelectedTabIndex = 2;
                    ToggleSelected(PersonalTab);
                    TabItemClickedEvent.Raise(PersonalTab, new TabItemClicEventArgs() { ItemIndex = SelectedTabIndex });
                    break;
                case 3:
                    SelectedTabIndex = 3;
                    ToggleSelected(MoreTab);
                    TabItemClickedEvent.Raise(MoreTab, new TabItemClicEventArgs() { ItemIndex = SelectedTabIndex });
                    break;
                default:break;
            }
        }

        /// <summary>
        /// The selected index is saved together with the base state, wrapped in one `Bundle`.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
        {
            var bundle = new Bundle();
            bundle.PutInt(SelectedTabViewState, SelectedTabIndex);
            var parcelable = base.OnSaveInstanceState();
            if (!(parcelable is null))
            {
                bundle.PutParcelable(BaseViewState, parcelable);
            }
            return bundle;
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle bundle)
            {
                var selectedTabIndex = bundle.GetInt(SelectedTabViewState);
                // Restoring goes through `SetSelectedTabIndex`, so subscribers receive
                // `TabItemClickedEvent` for the restored tab.
                SetSelectedTabIndex(selectedTabIndex);
                // The base state is unwrapped before it is handed to the base class; if it was
                // never saved, null is passed.
                state = bundle.GetParcelable(BaseViewState) as IParcelable;
            }
            base.OnRestoreInstanceState(state);
        }

        public IMvxBindingContext BindingContext { get; set; }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Bindings are cleared and the connectivity handler removed, so the view model no
                // longer calls back into this view.
                BindingContext.ClearAllBindings();
                if (ViewModel?.Connectivity != null)
                {
                    ViewModel.Connectivity.ConnectivityUpdated -= ConnectivityUpdated;
                }
            }

            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// The cast throws if the data context is not a `MainViewModel`.
        /// </summary>
        protected MainViewModel ViewModel => (MainViewModel)DataContext;
    }

    public class TabItemClicEventArgs : EventArgs
    {
        public int ItemIndex { get; set; }
        public TabItemClicEventArgs()
        {
        }
    }

    /// <summary>
    /// `BottomMenuTab` is a single tab: a label at the bottom, an icon directly above it, and a
    /// badge over the icon's right side, on a ripple background.
    /// </summary>
    public class BottomMenuTab : ViewGroup
    {
        private ImageView _icon;
        private GNBadge _badge;
        private TextView _text;
        private Android.Graphics.Drawables.RippleDrawable _darkRippleDrawable;

        public BottomMenuTab(Context context) : base(context)
        {
            Initialize();
        }

        public BottomMenuTab(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public BottomMenuTab(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // The icon and text copy the tab's state, so the selected-state colour lists from
            // `SetupColors` follow `Selected`.
            _icon = new ImageView(Context) { DuplicateParentStateEnabled = true };
            AddView(_icon);

            _text = new TextView(Context);
            _text.SetTextColor(Color.White);
            _text.Gravity = GravityFlags.Center;
            _text.DuplicateParentStateEnabled = true;
            _text.TextSize = SharedThemeManager.LightTheme.FontStyles.BottomMenuActive.Size;
            _text.Typeface = TypefaceHelper.GetTypefaceFromString(SharedThemeManager.LightTheme.FontStyles.BottomMenuActive.FullName);
            _text.Gravity = GravityFlags.Center;
            _text.SetSingleLine(true);
            _text.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
            AddView(_text);

            _badge = this.InitAndAdd<GNBadge>();

            _darkRippleDrawable = new Android.Graphics.Drawables.RippleDrawable(ColorStateListFactory.CreatePressedList(SharedThemeManager.DarkTheme.Element, SharedThemeManager.DarkTheme.Element), null, null);
            Background = _darkRippleDrawable;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            _text.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
            _icon.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
            // The badge is first measured unconstrained, then remeasured as a square of its larger
            // side: 30x20 becomes 30x30.
            _badge.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Unspecified), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));

            var size = Math.Max(_badge.MeasuredHeight, _badge.MeasuredWidth);
            _badge.Measure(MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly));

            // The tab's height is text plus icon; the incoming height spec only caps the children.
            SetMeasuredDimension(width, _text.MeasuredHeight + _icon.MeasuredHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var height = b - t;

            _text.Layout(0, height - _text.MeasuredHeight, MeasuredWidth, height);

            var iconTop = height - _text.MeasuredHeight - _icon.MeasuredHeight;
            var iconLeft = MeasuredWidth / 2 - _icon.MeasuredWidth / 2;
            var iconRight = MeasuredWidth / 2 + _icon.MeasuredWidth / 2;
            _icon.Layout(iconLeft, iconTop, iconRight, height - _text.MeasuredHeight);

            // The badge overlaps the icon's right quarter: an icon 64 wide ending at 200 puts the
            // badge's left edge at 184.
            var badgeLeft = _icon.Right - _icon.MeasuredWidth / 4;
            var badgeRight = badgeLeft + _badge.MeasuredWidth;
            _badge.Layout(badgeLeft, _icon.Top, badgeRight, _icon.Top + _badge.MeasuredHeight);
        }

        public void SetupTab(int drawableId, StringsIds title)
        {
            _icon.SetImageResource(drawableId);
            _text.Text = title.Text;
            // Tabs start unselected; the bar later selects Home.
            Selected = false;
        }

        public void SetupColors(ColorStyles colorStyles)
        {
            var theme = SharedThemeManager.GetTheme(colorStyles);
            // The colour lists give `ElementContrast` when selected and `Element` otherwise.
            var colorList = ColorStateListFactory.CreateSelectedList(theme.ElementContrast, theme.Element);
           
            _icon?.Drawable.SetTintList(colorList);
            _text?.SetTextColor(colorList);
        }

        public ColorStyles ColorTheme { get; set; }
        public int TabIndex { get; set; }

        public void UpdateBadge(ViewModels.UpdatesAndRequests.BadgeViewModel badgeViewModel, bool showBadge)
        {
            // A null view model always hides the badge, whatever `showBadge` says.
            if (badgeViewModel is null)
            {
                _badge.Visibility = ViewStates.Gone;
                return;
            }

            _badge.Visibility = showBadge ? ViewStates.Visible : ViewStates.Gone;
            _badge.DataContext = badgeViewModel;

            // The animation is restarted on every call while `IsFlashing` is true.
            if (badgeViewModel.IsFlashing)
            {
                RunBlinkingAnimation(_badge);
            }
            else
            {
                _badge.ClearAnimation();
            }
        }

        /// <summary>
        /// After an 800ms offset, the alpha fades 0 to 1 in 300ms and reverses; with 15 repeats,
        /// that is 16 passes of about 4.8s in total.
        /// </summary>
        static void RunBlinkingAnimation(View view)
        {
            var anim = new global::Android.Views.Animations.AlphaAnimation(0.0f, 1.0f)
            {
                Duration = 300,
                StartOffset = 800,
                RepeatMode = global::Android.Views.Animations.RepeatMode.Reverse,
                RepeatCount = 15,
            };

            view.StartAnimation(anim);
        }
    }
}
