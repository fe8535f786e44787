/*
 * Runs a portrait, single-instance fine-tuning screen. Once the view model is set, it inflates the
 * layout, finds the header, the segmented tab pane and the footer, creates two fragments, binds
 * each of them to part of FineTuningViewModel, and shows the sound-enhancer fragment first.
 * Choosing a tab swaps the fragment that fills the root view. Slider drags in the sound-enhancer
 * fragment, and calls to InteractionStarted/InteractionEnded, slide the tab pane up and shrink it,
 * then bring it back. Toast text from the view model arrives through the ToastMessage binding and
 * appears as a snackbar.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.SegmentedControl;
using Gandalf.Home;
using Gandalf.ViewModels;
using Google.Android.Material.Snackbar;
using MvvmCross.Binding.BindingContext;
using CyveZo.App.IoC.MvvmCross;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Gandalf.Droid.Areas.Finetune
{
    [Android.App.Activity(
     Label = "FineTuneActivity",
    ScreenOrientation = ScreenOrientation.Portrait,
    Theme = "@style/DarkTheme",
    LaunchMode = LaunchMode.SingleInstance)]
    public class FineTuneActivity : GNBaseActivity<FineTuningViewModel>
    {
        private HeaderControl _header;
        private SegmentedControl _tabpane;
        private FooterControl _footer;

        private TSGFragment _tsgFragment;
        private SoundEnhancerFragment _soundEnhancer;

        /// <summary>
        /// Counts the sliders being dragged right now. The tab pane hides when this goes from 0 to
        /// 1 and returns when it drops back to 0, so overlapping drags animate only once.
        /// </summary>
        private int _activeSliders;
        private Classes.StringsIds _toastMessage;
        private View _contentView;

        /// <summary>
        /// Holds the feature name passed to InteractionStarted. It is reset to "none" when the view
        /// model is set and when the interaction ends.
        /// </summary>
        private string _runningSEAnimation;

        public FineTuneActivity()
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        protected override ColorStyles ColorStyle => ColorStyles.Dark;

        private void SetupBindings()
        {
            // The sound-enhancer fragment gets the whole view model, while the header, tab pane,
            // TSG fragment and footer each get a child view model.
            var set = this.CreateBindingSet<FineTuneActivity, FineTuningViewModel>();
            set.Bind(_header).For(v => v.DataContext).To(m => m.HeaderViewModel);
            set.Bind(_tabpane).For(v => v.DataContext).To(m => m.TabPanel);
            set.Bind(_soundEnhancer).For(v => v.DataContext).To(m => m);
            set.Bind(_tsgFragment).For(v => v.DataContext).To(m => m.TinnitusViewModel);
            set.Bind(_footer).For(v => v.DataContext).To(m => m.FooterViewModel);
            // Bind() with no target binds a property of the activity itself, so each change of
            // Toast runs the ToastMessage setter.
            set.Bind().For(v => v.ToastMessage).To(m => m.Toast);
            set.Apply();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Clearing the translucent flag and allowing the window to draw system bar backgrounds
            // is what lets the status bar colour set below take effect.
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(SharedThemeManager.DarkTheme.Background2.ToDroidColor());
            Window.SetNavigationBarColor(new Color(22, 22, 22));
        }

        protected override void OnPause()
        {
            // The fade animations apply to the transition away from this activity.
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
            base.OnPause();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Setup happens here rather than in OnCreate because the bindings need ViewModel to be
            // present.
            SetContentView(Resource.Layout.FineTuning);
            _contentView = FindViewById(Resource.Id.rootView);

            _tsgFragment = new TSGFragment();
            _soundEnhancer = new SoundEnhancerFragment();

            _header = FindViewById<HeaderControl>(Resource.Id.navigation);
            _tabpane = FindViewById<SegmentedControl>(Resource.Id.tabPane);
            _footer = FindViewById<FooterControl>(Resource.Id.footer);
            // Must run after the fields above are assigned, because the binding set reads them as
            // targets.
            SetupBindings();

            // Gives both fragments the distance from the header's bottom to the tab pane's bottom,
            // for example 320 - 200 = 120 px.
            _tabpane.LayoutChange += delegate
            {
                _soundEnhancer.SegmentedControlBottomPosition = _tabpane.Bottom - _header.Bottom;
                _tsgFragment.SegmentedControlBottomPosition = _tabpane.Bottom - _header.Bottom;
            };
            _tabpane.SelectionChanged += Tabpane_Checked;
            _soundEnhancer.SliderChangeBegin += SliderChangeBegin;
            _soundEnhancer.SliderChangeEnd += SliderChangeEnd;
            // Shows segment 0's fragment at start. This matches _insertedFragment's default of 0,
            // so a later selection of segment 0 is ignored.
            var fragmentManager = SupportFragmentManager.BeginTransaction();
            fragmentManager.Replace(Resource.Id.rootView, _soundEnhancer);
            fragmentManager.Commit();
            _runningSEAnimation = "none";
        }

        /// <summary>
        /// Disposes the view model only when it is an HIConnectedViewModel, before the base
        /// teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            (ViewModel as HIConnectedViewModel)?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Index of the segment whose fragment was last put into the root view. It starts at 0.
        /// </summary>
        private int _insertedFragment;

        public Classes.StringsIds ToastMessage
        {
            get => _toastMessage;
            set
            {
                _toastMessage = value;
                // A null message or empty text is stored but shows nothing.
                if (_toastMessage != null && !string.IsNullOrEmpty(_toastMessage.Text))
                {
                    ShowToast(_toastMessage);
                }
            }
        }

        private void ShowToast(Classes.StringsIds message)
        {
            // Long-duration snackbar anchored to the root view, styled with the message's UI test
            // id, with swipe-to-dismiss turned off.
            var snackbar = GNSnackbarBuilder.SetupStyle(Snackbar.Make(_contentView, message.Text, Snackbar.LengthLong), uitestid: message.UITestID);
            GNSnackbarBuilder.DisableSwipeToDismiss(snackbar).Show();
        }

        private void Tabpane_Checked(object sender, SegmentSelectionEventArgs e)
        {
            // Ignores a repeat selection of the current segment, and any selection after the
            // activity is destroyed, so no fragment transaction runs then.
            if (_insertedFragment == e.SegmentSelected || IsDestroyed)
            {
                return;
            }

            _insertedFragment = e.SegmentSelected;
            // Segment 0 maps to the sound enhancer; any other index maps to the TSG fragment.
            var fragment = e.SegmentSelected == 0 ? _soundEnhancer as Fragment : _tsgFragment as Fragment;
            if (fragment.IsAdded)
            {
                return;
            }

            var fragmentManager = SupportFragmentManager.BeginTransaction();
            fragmentManager.Replace(Resource.Id.rootView, fragment);
            fragmentManager.Commit();
        }

        private void SliderChangeBegin(object sender, System.EventArgs e)
        {
            // Example: the first drag finds 0 and animates, leaving the count at 1. A second drag
            // only raises it to 2. Releasing one slider gives 1 and nothing happens. Releasing the
            // other gives 0 and the pane is restored.
            if (_activeSliders == 0)
            {
                // Moves the pane up by 1.5 times its height (for example -150 px for a 100 px
                // pane) and scales it to 80% over 200 ms.
                _tabpane.Animate()
                    .TranslationY(-_tabpane.Height * 1.5f)
                    .ScaleY(0.8f)
                    .ScaleX(0.8f)
                    .SetDuration(200)
                    .Start();
            }
            ++_activeSliders;
        }

        private void SliderChangeEnd(object sender, System.EventArgs e)
        {
            --_activeSliders;
            if (_activeSliders == 0)
            {
                _tabpane.Animate()
                    .TranslationY(0)
                    .ScaleY(1)
                    .ScaleX(1)
                    .SetDuration(200)
                    .Start();
            }
        }

        /// <summary>
        /// Hides the pane over 300 ms without checking or changing _activeSliders.
        /// </summary>
        internal void InteractionStarted(string soundEnhancerFeature)
        {
            _tabpane.Animate()
                 .TranslationY(-_tabpane.Height * 1.5f)
                 .ScaleY(0.8f)
                 .ScaleX(0.8f)
                 .SetDuration(300)
                 .Start();

            _runningSEAnimation = soundEnhancerFeature;
        }

        internal void InteractionEnded()
        {
            // Restores the pane over 300 ms after a 100 ms delay, also independent of
            // _activeSliders.
            _tabpane.Animate()
                .TranslationY(0)
                .ScaleY(1)
                .ScaleX(1)
                .SetDuration(300)
                .SetStartDelay(100)
                .Start();

            _runningSEAnimation = "none";
        }
    }
}
