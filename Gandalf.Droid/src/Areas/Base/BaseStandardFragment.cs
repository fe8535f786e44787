using System;
using System.Collections.Generic;
using AndroidX.ConstraintLayout.Widget;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using FFImageLoading.Cross;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Gandalf.Droid.Areas.Base
{
    /// <summary>
    /// Base class for all standard fragments. Contains all plumbing common to all standard driven screens.
    /// </summary>
    /// <typeparam name="TFragment">The actual fragment type inheriting from BaseStandardFragment.</typeparam>
    /// <typeparam name="TViewModel">The view model type associated with that fragment.</typeparam>
    public abstract class BaseStandardFragment<TFragment, TViewModel> : BaseFragment<TViewModel>
        where TFragment : BaseStandardFragment<TFragment, TViewModel>
        where TViewModel : BaseStandardViewModel
    {
        protected override int ResourceLayoutId => Resource.Layout.body_basestandard_view;

        protected virtual int ResourceContainerId => Resource.Id.container;

        protected ConstraintLayout _navigationBar = null;

        protected ButtonControl _navigationBarLeftButton = null;

        protected ButtonControl _navigationBarRightButton = null;

        protected HeaderControl _navigationBarTitle = null;

        protected View _navigationBarBottomSeparator = null;

        protected ConstraintLayout _container = null;

        protected LabelControl _titleLabel = null;

        protected LabelControl _descriptionLabel = null;

        protected MvxCachedImageView _imageView = null;

        protected VideoViewTexture _videoView = null;

        protected ButtonControl _primaryButton = null;

        protected ButtonControl _secondaryButton = null;

        private IAppTheme _theme;

        private Color _backgroundColor;

        /// <summary>
        /// The theme to be used for that screen. Applies to the status bar and the NavigationBar.
        /// </summary>
        public virtual IAppTheme Theme
        {
            get => _theme;
            set
            {
                _theme = value;

                // A null theme is stored, but the colours already applied to the status bar and
                // navigation bar stay as they were.
                if (value != null)
                {
                    Activity.Window.SetStatusBarColor(value.Background2.ToDroidColor());
                    // The null-conditional calls cover subclasses whose CreateNavigationBar
                    // override does not assign these fields.
                    _navigationBar?.SetBackgroundColor(value.Background2.ToDroidColor());
                    _navigationBarBottomSeparator?.SetBackgroundColor(value.Divider.ToDroidColor());
                }
            }
        }

        /// <summary>
        /// The fragment background color.
        /// </summary>
        public Color BackgroundColor
        {
            get => _backgroundColor;
            // The value is stored and passed to the container in one step. _container is assigned
            // in OnCreateView, so setting this property before then throws; the binding is applied
            // only after that point.
            set => _container.SetBackgroundColor(_backgroundColor = value);
        }

        #region android override methods

        /// <summary>
        /// Android method when view is created. 
        /// </summary>
        /// <param name="inflater">The view inflater.</param>
        /// <param name="container">The view container.</param>
        /// <param name="savedInstanceState">The saved instance state Bundle.</param>
        /// <returns>A view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Subclasses rely on a non-null root view from the base layout, so this fails early
            // rather than later inside FindViewById.
            var view = base.OnCreateView(inflater, container, savedInstanceState) ?? throw new ArgumentException("Please check that you have base view.");

            // Every generated control is added to this view, and all constraints below treat it as
            // the parent.
            this._container = view.FindViewById<ConstraintLayout>(this.ResourceContainerId) ?? throw new ArgumentException("Please check that you have FrameLayout in your base view.");

            var controls = this.CreateControls(this.Context);

            // CreateControls is a lazy iterator, so the control fields are only assigned while
            // AddSubviews enumerates it. This must happen before Bind and SetupConstraints, which
            // read those fields.
            this._container.AddSubviews(controls);

            // The cast relies on the self-referencing constraint: the concrete subclass must pass
            // itself as TFragment, or the cast yields null and creating the binding set fails.
            var set = (this as TFragment).CreateBindingSet<TFragment, TViewModel>();

            // Binding runs after the controls exist, so the null checks in Bind see the fields set
            // by CreateControls. Apply then pushes the current view model values, including Theme,
            // onto views that are already in place.
            this.Bind(set);

            set.Apply();

            var constraints = new ConstraintSet();

            // Clone copies the layout of the children already added, so the set knows every
            // generated id before the Setup methods connect them.
            constraints.Clone(this._container);

            this.SetupConstraints(constraints);

            constraints.ApplyTo(this._container);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // This runs after OnCreateView has applied the constraint set and replaces the video
            // view's layout parameters with fixed pixel sizes. For a 1080 x 2400 display, the
            // height is min(480, 1080 / 2.5) = 432 and the width is 432 * 2.5 = 1080.
            MeasureVideoViewDimensions();
        }

        #endregion

        #region Control creation

        /// <summary>
        /// The yield order is the order the views are added to the container, which is also their
        /// drawing order: later views draw over earlier ones where they overlap.
        /// </summary>
        protected virtual IEnumerable<View> CreateControls(Android.Content.Context context)
        {
            yield return this.CreateNavigationBar(context);
            yield return this.CreateTitleControl(context);
            yield return this.CreateDescriptionControl(context);
            yield return this.CreateImageControl(context);
            yield return this.CreateVideoView(context);
            yield return this.CreatePrimaryButtonControl(context);
            yield return this.CreateSecondaryButtonControl(context);
        }

        /// <summary>
        /// Overriden to create the navigation bar controls.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns>The main navigation bar view.</returns>
        protected virtual View CreateNavigationBar(Android.Content.Context context)
        {
            // Sizes are given in dp and converted to pixels for the current density. At density
            // 3.0, 55 dp becomes 165 px.
            var barHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 55, Resources.DisplayMetrics);

            _navigationBar = new ConstraintLayout(context)
            {
            	Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, barHeight)
            };

            var navigationButtonHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, Resources.DisplayMetrics);

            // A width of 0 lets the constraints decide the width, so the button's size comes from
            // its connections, not from its content.
            _navigationBarLeftButton = new ButtonControl(context) { Id = View.GenerateViewId(), LayoutParameters = new ViewGroup.LayoutParams(0, navigationButtonHeight) };
            _navigationBarRightButton = new ButtonControl(context) { Id = View.GenerateViewId(), LayoutParameters = new ViewGroup.LayoutParams(0, navigationButtonHeight) };
            // The title's zero width is filled by the chain between the two side buttons set up in
            // SetupNavigationBarConstraints.
            _navigationBarTitle = new HeaderControl(context) { Id = View.GenerateViewId(), LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent) };

            var separatorHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);

            _navigationBarBottomSeparator = new View(context) { Id = View.GenerateViewId(), LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, separatorHeight) };

            _navigationBar.AddView(_navigationBarLeftButton);
            _navigationBar.AddView(_navigationBarRightButton);
            _navigationBar.AddView(_navigationBarTitle);
            _navigationBar.AddView(_navigationBarBottomSeparator);

            return _navigationBar;
        }

        /// <summary>
        /// Overriden to create the title controls.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns>The main title control view.</returns>
        protected virtual View CreateTitleControl(Android.Content.Context context)
        {
            return _titleLabel = new LabelControl(context)
            {
            	Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };
        }

        /// <summary>
        /// Overriden to create the action description controls.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns>The main action description control view.</returns>
        protected virtual View CreateDescriptionControl(Android.Content.Context context)
        {
            return _descriptionLabel = new LabelControl(context)
            {
            	Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };
        }

        /// <summary>
        /// Overriden to create the action image control.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns>The main image control view.</returns>
        protected virtual View CreateImageControl(Android.Content.Context context)
        {
            // Both dimensions are 0, so the image's size comes entirely from the percent height
            // and side connections in SetupImageConstraints.
            return this._imageView = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };
        }

        /// <summary>
        /// Overriden to setup the constraints for the video view.
        /// </summary>
        /// <param name="constraintSet">The constraintSet that holds constraints.</param>
        protected virtual void SetupVideoConstraints(ConstraintSet constraintSet)
        {
            // Top is connected to the bottom position of the navigation bar
            constraintSet.Connect(_videoView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);

            // Set height to 30% of the screen height
            constraintSet.ConstrainPercentHeight(_videoView.Id, 0.3f);

            // Start is connected to the start position of the container
            constraintSet.Connect(_videoView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);

            // End is connected to the end position of the container
            constraintSet.Connect(_videoView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            // Center the horizontal alignment
            constraintSet.SetHorizontalBias(_videoView.Id, 0.5f);

            // Set the aspect ratio to 1:1
            constraintSet.SetDimensionRatio(_videoView.Id, "1:1");
        }

        /// <summary>
        /// Overriden to create the video view control.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns>The main video view.</returns>
        protected virtual View CreateVideoView(Android.Content.Context context)
        {
            // The size here is temporary. The constraints give a percent height and 1:1 ratio, and
            // MeasureVideoViewDimensions later replaces these parameters.
            return this._videoView = new VideoViewTexture(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };
        }

        /// <summary>
        /// Overriden to create the primary action button controls.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns> The main primary action button control view.</returns>
        protected virtual View CreatePrimaryButtonControl(Android.Content.Context context)
        {
            var buttonHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 55, Resources.DisplayMetrics);

            return _primaryButton = new ButtonControl(context)
            {
            	Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, buttonHeight)
            };
        }

        /// <summary>
        /// Overriden to create the secondary action button controls.
        /// </summary>
        /// <param name="context">The context to be used.</param>
        /// <returns>The main secondary action button control view.</returns>
        protected virtual View CreateSecondaryButtonControl(Android.Content.Context context)
        {
            return _secondaryButton = new ButtonControl(context)
            {
            	Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };
        }
		#endregion

		#region Bindings

		/// <summary>
		/// Overridden to deal with binding set for the fragment.
		/// </summary>
		/// <param name="set">The fluent binding set, chainable.</param>
		protected virtual void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            // Theme and BackgroundColor are bound on the fragment itself, so the container and
            // navigation bar must exist before Apply runs.
            set.Bind().For(v => v.Theme).To(vm => vm.AppTheme);

            set.Bind().For(v => v.BackgroundColor).To(vm => vm.BackgroundColor).WithConversion<DroidColorFromColorValueConverter>();

            if (_imageView != null)
            {
                // The same ImagePath property drives both the image source and its visibility.
                set.Bind(_imageView).For(v => v.BindResourceName()).To(vm => vm.ImagePath);
                set.Bind(_imageView).For(v => v.BindVisible()).To(vm => vm.ImagePath);
            }

            if (_videoView != null)
            {
                // AnimationPath drives both the video source and its visibility, so one property
                // hides and shows the view and sets its content.
                set.Bind(_videoView).For(v => v.BindVideoSource()).To(vm => vm.AnimationPath);
                set.Bind(_videoView).For(v => v.BindVisible()).To(vm => vm.AnimationPath);
                set.Bind(_videoView).For(v => v.Looping).To(vm => vm.LoopAnimation);
            }

            if (_titleLabel != null)
            {
                set.Bind(_titleLabel).To(vm => vm.Title);
                set.Bind(_titleLabel).For(v => v.BindVisible()).To(vm => vm.Title);
            }

            if (_descriptionLabel != null)
            {
                set.Bind(_descriptionLabel).To(vm => vm.Description);
                set.Bind(_descriptionLabel).For(v => v.BindVisible()).To(vm => vm.Description);
            }

            if (_primaryButton != null)
            {
                set.Bind(_primaryButton).To(vm => vm.PrimaryAction);
                // Button visibility comes from a separate boolean through
                // VisibilityValueConverter, unlike the labels, whose visibility follows their
                // text.
                set.Bind(_primaryButton).For(v => v.Visibility).To(vm => vm.PrimaryActionVisible).WithConversion<VisibilityValueConverter>();
            }

            if (_secondaryButton != null)
            {
                set.Bind(_secondaryButton).To(vm => vm.SecondaryAction);
                set.Bind(_secondaryButton).For(v => v.Visibility).To(vm => vm.SecondaryActionVisible).WithConversion<VisibilityValueConverter>();
            }

            if (_navigationBar != null)
            {
                set.Bind(_navigationBar).For(v => v.Visibility).To(vm => vm.NavigationBarVisible).WithConversion<VisibilityValueConverter>();
            }

            if (_navigationBarTitle != null)
            {
                set.Bind(_navigationBarTitle._title).To(vm => vm.NavigationBarTitleLabel);
            }
            
            if (_navigationBarTitle?._demoLabel != null)
            {
                set.Bind(_navigationBarTitle._demoLabel).To(vm => vm.DemoModeViewModel);
            }

            if (_navigationBarLeftButton != null)
            {
                set.Bind(_navigationBarLeftButton).To(vm => vm.LeftNavigationBarAction);
                set.Bind(_navigationBarLeftButton).For(v => v.Visibility).To(vm => vm.LeftNavigationBarActionVisible).WithConversion<VisibilityValueConverter>();
            }

            if (_navigationBarRightButton != null)
            {
                set.Bind(_navigationBarRightButton).To(vm => vm.RightNavigationBarAction);
                set.Bind(_navigationBarRightButton).For(v => v.Visibility).To(vm => vm.RightNavigationBarActionVisible).WithConversion<VisibilityValueConverter>();
            }
        }
		#endregion

		#region Constraints setup

		/// <summary>
		/// Overriden to setup the constraint, prefer override specific methods though.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupConstraints(ConstraintSet constraintSet)
		{
			// Each element has its own overridable method, so a subclass can replace one placement
			// without rewriting the rest.
			this.SetupNavigationBarConstraints(constraintSet);
			this.SetupImageConstraints(constraintSet);
			this.SetupVideoConstraints(constraintSet);
			this.SetupTitleConstraints(constraintSet);
			this.SetupDescriptionConstraints(constraintSet);
			this.SetupPrimaryButtonConstraints(constraintSet);
			this.SetupSecondaryButtonConstraints(constraintSet);
		}

		/// <summary>
		/// Configures the constraints for the navigation bar.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupNavigationBarConstraints(ConstraintSet constraintSet)
		{
			// Navigation controls are at the top of the container
			constraintSet.Connect(_navigationBar.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			constraintSet.Connect(_navigationBar.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
			constraintSet.Connect(_navigationBar.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			// The buttons, title and separator are children of the navigation bar, not of the
			// container. They need their own set, cloned from and applied to the bar; the outer
			// set cannot place them.
			var constraintSetWithin = new ConstraintSet();
			constraintSetWithin.Clone(_navigationBar);

			// A bias of 0.7 places the side buttons and the title below the vertical middle of the
			// 55 dp bar. A bias of 0.5 would centre them.
			var verticalBias = 0.7f; // closer to bottom
			var horizontalMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);

			// NavigationBarLeftButton constraints within NavigationBar.
			constraintSetWithin.Connect(_navigationBarLeftButton.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			// The side buttons are inset by 10 dp from the bar edges. At density 3.0 that is 30
			// px.
			constraintSetWithin.Connect(_navigationBarLeftButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, horizontalMargin);
			constraintSetWithin.Connect(_navigationBarLeftButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			constraintSetWithin.SetVerticalBias(_navigationBarLeftButton.Id, verticalBias);

			// NavigationBarRightButton constraints within NavigationBar.
			constraintSetWithin.Connect(_navigationBarRightButton.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			constraintSetWithin.Connect(_navigationBarRightButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, horizontalMargin);
			constraintSetWithin.Connect(_navigationBarRightButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			constraintSetWithin.SetVerticalBias(_navigationBarRightButton.Id, verticalBias);

			// NavigationBarTitle constraints within NavigationBar.
			constraintSetWithin.Connect(_navigationBarTitle.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			constraintSetWithin.Connect(_navigationBarTitle.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			// The title's start and end attach to the inner edges of the side buttons, so its zero
			// width fills the gap between them.
			constraintSetWithin.Connect(_navigationBarTitle.Id, ConstraintSet.Start, _navigationBarLeftButton.Id, ConstraintSet.End);
			constraintSetWithin.Connect(_navigationBarTitle.Id, ConstraintSet.End, _navigationBarRightButton.Id, ConstraintSet.Start);
			constraintSetWithin.SetVerticalBias(_navigationBarTitle.Id, verticalBias);

			// The separator is attached only at the bottom and sides, so its 1 dp height sits on
			// the bar's lower edge.
			constraintSetWithin.Connect(_navigationBarBottomSeparator.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			constraintSetWithin.Connect(_navigationBarBottomSeparator.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
			constraintSetWithin.Connect(_navigationBarBottomSeparator.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			constraintSetWithin.ApplyTo(_navigationBar);
		}

		/// <summary>
		/// Overriden to setup the constraints for the action image view.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupImageConstraints(ConstraintSet constraintSet)
		{
			// The image sits 50 dp below the navigation bar, and the title and description stack
			// under it. Moving the image moves everything below it.
			var marginBetweenNavBarAndImage = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Resources.DisplayMetrics);

			// Top is connected to the bottom position of the navigation bar
			constraintSet.Connect(_imageView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, marginBetweenNavBarAndImage);

			// Set height to 30% of the screen height
			constraintSet.ConstrainPercentHeight(_imageView.Id, 0.3f);

			// Start is connected to the start position of the container
			constraintSet.Connect(_imageView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);

			// End is connected to the end position of the container
			constraintSet.Connect(_imageView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			// Center the horizontal alignment
			constraintSet.SetHorizontalBias(_imageView.Id, 0.5f);
		}

		/// <summary>
		/// Overriden to setup the constraints for the title label.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupTitleConstraints(ConstraintSet constraintSet)
		{
			var marginBetweenImageAndLabel = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

			// Top is connected to the bottom position of the image.
			constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _imageView.Id, ConstraintSet.Bottom, marginBetweenImageAndLabel);

			// Start is connected to the start position of the container
			constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);

			// End is connected to the end position of the container
			constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			// Width is set to 80% of the screen width
			constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);

			// Center the horizontal alignment
			constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
		}

		/// <summary>
		/// Overriden to setup the constraints for the description label.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupDescriptionConstraints(ConstraintSet constraintSet)
		{
			var marginBetweenImageAndLabel = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Resources.DisplayMetrics);

			// Top is connected to the bottom position of the title label
			constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.Top, _titleLabel.Id, ConstraintSet.Bottom, marginBetweenImageAndLabel);

			// Start is connected to the start position of the container
			constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);

			// End is connected to the end position of the container
			constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			// Width is set to 90% of the screen width
			constraintSet.ConstrainPercentWidth(_descriptionLabel.Id, 0.9f);
		}

		/// <summary>
		/// Overriden to setup the constraints for the primary action button.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
		{
			var marginBetweenButtons = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Resources.DisplayMetrics);

			// Bottom is connected to the top of the secondary button.
			constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, _secondaryButton.Id, ConstraintSet.Top, marginBetweenButtons);

			// Start is connected to the start position of the container
			constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);

			// End is connected to the end position of the container
			constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			// Width is set to 95% of the screen width
			constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);

			// Center the horizontal alignment
			constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
		}

		/// <summary>
		/// Overriden to setup the constraints for the secondary action button.
		/// </summary>
		/// <param name="constraintSet">The constraintSet that holds constraints.</param>
		protected virtual void SetupSecondaryButtonConstraints(ConstraintSet constraintSet)
		{
			// Bottom is connected to the bottom position of the container
			constraintSet.Connect(_secondaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);

			// Start is connected to the start position of the container
			constraintSet.Connect(_secondaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);

			// End is connected to the end position of the container
			constraintSet.Connect(_secondaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

			// Width is set to 95% of the screen width
			constraintSet.ConstrainPercentWidth(_secondaryButton.Id, 0.95f);

			// Center the horizontal alignment
			constraintSet.SetHorizontalBias(_secondaryButton.Id, 0.5f);
		}
		#endregion

		#region Dimensions helper methods

		protected int GetScreenWidth()
        {
            // These read the system display metrics, which describe the whole display rather than
            // this fragment's container.
            return Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
        }

        protected int GetScreenHeight()
        {
            return Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
        }

        protected virtual void MeasureVideoViewDimensions()
        {
            var layoutParams = _videoView.LayoutParameters;

            // The cap is 20% of the display height, limited further so that the width fits the
            // display width. The width is then 2.5 times that height.
            int maxHeight = (int)(GetScreenHeight() * 0.2);
            int maxWidth = GetScreenWidth();

            layoutParams.Height = Math.Min(maxHeight, (int)(maxWidth / 2.5));
            layoutParams.Width = (int)(layoutParams.Height * 2.5);

            _videoView.LayoutParameters = layoutParams;
        }
        
        #endregion    
    }
}
