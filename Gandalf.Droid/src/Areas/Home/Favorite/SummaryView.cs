/*
 * Builds the summary card of a favorite: after inflation it looks up its child controls, styles
 * the top border and the divided container, and binds everything to a SectionSummaryViewModel
 * through one MvvmCross binding set. Which sections appear is decided once, at binding time: if
 * any of the three smart buttons exists, smart-button labels are created and shown with the TSG
 * section; otherwise the equalizer stub is inflated and the sound-enhancer sliders and TSG section
 * are bound. The Show helpers only add bindings to the set they are given, and BindView applies it
 * at the end.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;
using static Android.Views.ViewGroup;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    public class SummaryView : GNRelativeLayout<SectionSummaryViewModel>
	{
        private View _topBorder;
        private LinearLayout _summaryContainer;
        private LabelControl _basedOnTitle;
        private ImageControl _basedOnIcon;
        private LabelControl _volumeTitle;
        private FavoriteVolumeSliderPair _streamerVolume;
        private FavoriteVolumeSliderPair _hearingAidVolume;
        /// <summary>
        /// _soundEnhancerTitle and _favoriteGainView stay null unless ShowEqualizer has run, since
        /// they live inside the equalizer stub.
        /// </summary>
        private LabelControl _soundEnhancerTitle;
        private FavoriteGainView _favoriteGainView;
        
		public SummaryView(Context context) : base(context) {
            Initialize();
		}

		public SummaryView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize();
		}

		public SummaryView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize();
		}

        private void Initialize()
        {
        }

		/// <summary>
		/// Runs after the XML children are inflated, so FindViewById can reach them here rather
		/// than in the constructors.
		/// </summary>
		protected override void OnFinishInflate()
		{
			base.OnFinishInflate ();
            
            _topBorder = FindViewById<View>(Resource.Id.favoriteOverviewTopBorder);
            _topBorder.SetBackgroundColor(SharedThemeManager.LightTheme.Divider.ToDroidColor(1));

            _summaryContainer = FindViewById<LinearLayout>(Resource.Id.favorite_root);
            // Four values of 18 passed through GetPxValue configure the divider;
            // ShowDividers.Middle draws it only between children, never before the first or after
            // the last.
            _summaryContainer.SetDividerDrawable(new ListDividerDrawable(Context, Context.GetPxValue(18), Context.GetPxValue(18), Context.GetPxValue(18), Context.GetPxValue(18)));
            _summaryContainer.ShowDividers = ShowDividers.Middle;
        
            _basedOnTitle = FindViewById<LabelControl>(Resource.Id.favoriteBasedOnTitle);
            _basedOnIcon = FindViewById<ImageControl>(Resource.Id.favoriteBasedOnIcon);
            _volumeTitle = FindViewById<LabelControl>(Resource.Id.favoriteVolumeTitle);
            _streamerVolume = FindViewById<FavoriteVolumeSliderPair>(Resource.Id.favoriteStreamerVolumeSlider);
            _hearingAidVolume = FindViewById<FavoriteVolumeSliderPair>(Resource.Id.favoriteHearingAidVolumeSlider);
            // Binding needs a view model; if none is set yet, DelayBind holds BindView until the
            // binding context receives one.
            if (DataContext != null)
            {
                BindView();
            }
            else
            {
                this.DelayBind(BindView);
            }
        }

		private void BindView()
		{    
			// BindView reads ViewModel directly below, so it stops here when there is no data
			// context.
			if (DataContext == null) return;

			var set = this.CreateBindingSet<SummaryView, SectionSummaryViewModel>();
                
            set.Bind(_basedOnTitle).To(vm => vm.BasedOnText);
            set.Bind(_basedOnIcon).To(vm => vm.BasedOnIcon);
            set.Bind(_volumeTitle).To(vm => vm.VolumeText);
            set.Bind(_streamerVolume).To(vm => vm.DeviceVolumes);
            set.Bind(_hearingAidVolume).To(vm => vm.MicrophoneVolumes);
            // For example, with only SecondSmartButton set, this branch adds one smart-button
            // label and the equalizer stub is never inflated; the TSG section is shown in both
            // branches.
            if (ViewModel.FirstSmartButton != null || ViewModel.SecondSmartButton != null || ViewModel.ThirdSmartButton != null)
            {
                ShowSmartButtons(set);
                ShowTsg(set);
            }
            else
            {
                ShowEqualizer(set); 
                ShowSoundEnhancer(set);
                ShowTsg(set);
            } 

            // Applies every binding queued here and by the Show helpers, so it has to stay after
            // all helper calls.
            set.Apply();
        }

        private void ShowSmartButtons(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<SummaryView, SectionSummaryViewModel> set)
        {
            var smartButtonsViewStub = FindViewById<ViewStub>(Resource.Id.favoriteSmartButtonsViewStub);
            // Inflate replaces the stub in the hierarchy, so this can succeed only once per view;
            // the stub's root must be a RelativeLayout, because the as-cast yields null otherwise.
            var smartButtonsView = smartButtonsViewStub.Inflate() as RelativeLayout;
            var smartButtonTitle = smartButtonsView.FindViewById<LabelControl>(Resource.Id.favoriteSmartButtonTitle);
            set.Bind(smartButtonTitle).To(vm => vm.SmartButtonSectionTitle);
            var smartButtonViewContainer = smartButtonsView.FindViewById<LinearLayout>(Resource.Id.favoriteSmartButtonContainerView);
            smartButtonViewContainer.SetClipChildren(false);
            var smartButtonsParentView = smartButtonViewContainer.Parent as ViewGroup;
            if (smartButtonsParentView != null)
            {
                // Fix for when the top border cover top of the smart button view 
                // Set clip to children to false to enable rendering of the border below and on top of the device
                smartButtonsParentView.SetClipChildren(false);
            }
            // Labels are appended in first, second, third order, skipping null buttons, so the
            // container ends up with one to three labels.
            if (ViewModel.FirstSmartButton != null)
            {
                var lable = AddSmartButtonView(smartButtonViewContainer);
                set.Bind(lable).To(vm => vm.FirstSmartButton.TextViewModel);
                // Selected drives the StateListDrawable built in AddSmartButtonView, so the label
                // shows the filled background while the button's IsSelected is true.
                set.Bind(lable).For(t => t.Selected).To(vm => ((SelectableItemPageElementBase)vm.FirstSmartButton).IsSelected);
            }
            if (ViewModel.SecondSmartButton != null)
            {
                var lable = AddSmartButtonView(smartButtonViewContainer);
                set.Bind(lable).To(vm => vm.SecondSmartButton.TextViewModel);
                set.Bind(lable).For(t => t.Selected).To(vm => ((SelectableItemPageElementBase)vm.SecondSmartButton).IsSelected);
            }
            if (ViewModel.ThirdSmartButton != null)
            {
                var lable = AddSmartButtonView(smartButtonViewContainer);
                set.Bind(lable).To(vm => vm.ThirdSmartButton.TextViewModel);
                set.Bind(lable).For(t => t.Selected).To(vm => ((SelectableItemPageElementBase)vm.ThirdSmartButton).IsSelected);
            }
        }

        /// <summary>
        /// Creates a label with a state-dependent rounded background, adds it to the container with
        /// equal-weight layout params and returns it so the caller can bind it.
        /// </summary>
        private LabelControl AddSmartButtonView(ViewGroup smartButtonsView)
        {
            var lable = new LabelControl(Context);
            var states = new StateListDrawable();
            float cornerRadius = Context.GetPxValue(4f);
            
            // The eight values are x and y radii for the four corners, all equal; both drawables
            // share this shape, and the stroke width is a quarter of the radius, e.g. a radius of
            // 8 pixels gives a 2-pixel stroke.
            RoundRectShape rectSelectedShape = new RoundRectShape(new float[] { cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius, cornerRadius }, null, null);
            ShapeDrawable selectedDrawable = new ShapeDrawable(rectSelectedShape);
            selectedDrawable.Paint.SetStyle(Paint.Style.Stroke);
            selectedDrawable.Paint.StrokeWidth = cornerRadius / 4;
            selectedDrawable.Paint.Color = SharedThemeManager.LightTheme.Element.ToDroidColor(1);
            ShapeDrawable selectableDrawable = new ShapeDrawable(rectSelectedShape);
            selectableDrawable.Paint.SetStyle(Paint.Style.FillAndStroke);
            selectableDrawable.Paint.StrokeWidth = cornerRadius / 4;
            selectableDrawable.Paint.Color = SharedThemeManager.LightTheme.Element.ToDroidColor(1);
            // StateListDrawable uses the first matching entry, so the selected (filled) drawable
            // must come before the empty state set, which matches any state and gives the
            // outline-only look.
            states.AddState(new int[] { global::Android.Resource.Attribute.StateSelected } , selectableDrawable);
            states.AddState(new int[] {}, selectedDrawable);
            lable.Background = states;
            // Width 0 with weight 1 makes the labels share the row equally, e.g. three labels each
            // get a third of the width left after margins.
            var lableParam = new LinearLayout.LayoutParams(width: 0, height: LayoutParams.MatchParent) { Weight = 1 };
            var smarButtonMargins = Context.GetPxValue(4);
            lableParam.SetMargins(smarButtonMargins, smarButtonMargins, smarButtonMargins, smarButtonMargins);
            var smarButtonPadding = Context.GetPxValue(20);
            lable.SetPadding(smarButtonMargins, smarButtonPadding, smarButtonMargins, smarButtonPadding);
            smartButtonsView.AddView(lable, lableParam);
            return lable;
        }

        private void ShowEqualizer(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<SummaryView, SectionSummaryViewModel> set)
        {
            
            var equalizerViewStub = FindViewById<ViewStub>(Resource.Id.favoriteEqualizerViewStub);
            // As with the smart-button stub, this inflation succeeds only once; the controls found
            // inside it are kept in fields.
            var equalizerView = equalizerViewStub.Inflate();

            _soundEnhancerTitle = equalizerView.FindViewById<LabelControl>(Resource.Id.favoriteSoundEnhancerTitle);
            _favoriteGainView = equalizerView.FindViewById<FavoriteGainView>(Resource.Id.favoriteSoundEnhancerGain);

            set.Bind(_soundEnhancerTitle).To(vm => vm.SoundEnhancerTitle);
            set.Bind(_favoriteGainView).To(vm => vm.FavoritesGainViewModel);
        }

        private void ShowSoundEnhancer(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<SummaryView, SectionSummaryViewModel> set)
        {
            var multiSliderViewGroup = FindViewById<FavoriteSoundEnhancersLayout>(Resource.Id.favoriteSoundEnhancerMultisliderView);
            set.Bind(multiSliderViewGroup).To(vm => vm.FavoritesSoundEnhancerSliders);
        }

        private void ShowTsg(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<SummaryView, SectionSummaryViewModel> set)
        {
            
            var tsgView = FindViewById<FavoriteTsgView>(Resource.Id.favoriteSoundTSGView);
            set.Bind(tsgView).To(vm => vm.TSGFavoriteSection);
            // Visibility is set directly rather than bound, so the TSG view becomes visible
            // whenever this method runs.
            tsgView.Visibility = ViewStates.Visible;
        }

        private void HideTSG()
        {
            var tsgView = FindViewById<FavoriteTsgView>(Resource.Id.favoriteSoundTSGView);
            tsgView.Visibility = ViewStates.Gone;
        }

    }
}
