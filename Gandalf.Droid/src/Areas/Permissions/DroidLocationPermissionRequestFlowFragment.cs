/*
 * Builds a screen in code on top of a layout inflated by the base fragment. A navigation bar,
 * title, description, image, video and primary button are created, added to a ConstraintLayout
 * container, bound to the view model, and positioned with ConstraintSets. OnCreateView fixes the
 * order: controls are created first because the bindings and constraints read the control fields,
 * then the binding set is applied, and only then are constraints cloned from the filled container.
 * Subclasses reshape the screen by overriding the virtual create, bind and constraint methods.
 * After the view exists, OnViewCreated resizes the video view from the screen size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using FFImageLoading.Cross;
using Gandalf.Cross.Converters;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Extensions;
using Gandalf.ViewModels.Base;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using CyveZo.App.Model;
using CyveZo.Core.Extensions;
using Java.Text;
using Android.Graphics;

namespace Gandalf.Droid.Areas.Permissions
{
    /// <summary>
    /// The self-referencing TFragment parameter lets the binding set be typed to the concrete
    /// subclass, so binding lambdas can reach properties the subclass adds as well as the ones
    /// declared here.
    /// </summary>
    public class DroidLocationPermissionRequestFlowFragment<TFragment, TViewModel>
                        : BaseFragment<TViewModel>
                            where TFragment : DroidLocationPermissionRequestFlowFragment<TFragment, TViewModel>
                            where TViewModel : BaseStandardViewModel
    {

        protected override int ResourceLayoutId => Resource.Layout.fragment_generic_fields;

        /// <summary>
        /// Control fields are filled by the Create methods while CreateControls is enumerated, and
        /// are read later by Bind and the constraint methods. A field stays null if a subclass
        /// never creates that control, and Bind skips such fields.
        /// </summary>
        protected ConstraintLayout _navigationBar;
        protected Gandalf.Droid.Shared.ViewControls.ButtonControl _navigationBarLeftButton;
        protected Gandalf.Droid.Shared.ViewControls.ButtonControl _navigationBarRightButton;
        protected HeaderControl _navigationBarTitle;
        protected Android.Views.View _navigationBarBottomSeparator;

        protected ConstraintLayout _container;
        protected Gandalf.Droid.Shared.ViewControls.LabelControl _titleLabel;
        protected Gandalf.Droid.Shared.ViewControls.LabelControl _descriptionLabel;
        protected MvxCachedImageView _imageView;
        protected VideoViewTexture _videoView;
        protected Gandalf.Droid.Shared.ViewControls.ButtonControl _primaryButton;

        private IAppTheme _theme;
        /// <summary>
        /// Bound to the view model's AppTheme in Bind. Setting a non-null theme recolours the
        /// window status bar and navigation bar with Background2 and the separator with Divider.
        /// Setting null only clears the stored value and leaves the current colours in place. The
        /// null-conditional calls let the theme arrive before the navigation bar has been created.
        /// </summary>
        public virtual IAppTheme Theme
        {
            get => _theme;
            set
            {
                _theme = value;

                if (value != null)
                {
                    Activity.Window.SetStatusBarColor(value.Background2.ToDroidColor());
                    _navigationBar?.SetBackgroundColor(value.Background2.ToDroidColor());
                    _navigationBarBottomSeparator?.SetBackgroundColor(value.Divider.ToDroidColor());
                }
            }
        }
        /// <summary>
        /// Overridable when a subclass's base layout uses a different id. The view found under this
        /// id must be a ConstraintLayout, or OnCreateView throws.
        /// </summary>
        protected virtual int ResourceContainerId => Resource.Id.container;
        private Android.Graphics.Color _backgroundColor;
        /// <summary>
        /// The setter stores the value and paints the container in one expression, so it relies on
        /// _container having been found in OnCreateView. The getter returns only the stored value
        /// and does not read the view.
        /// </summary>
        public Android.Graphics.Color BackgroundColor
        {
            get => _backgroundColor;
            set => _container.SetBackgroundColor(_backgroundColor = value);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Both lookups fail fast with ArgumentException instead of returning a view that has
            // nowhere to host the generated controls.
            var view = base.OnCreateView(inflater, container, savedInstanceState)
                                ?? throw new ArgumentException("Please check that you have base view.");

            _container = view.FindViewById<ConstraintLayout>(ResourceContainerId)
                        ?? throw new ArgumentException("Please check that you have FrameLayout in your base view.");

            // CreateControls is an iterator, so no control exists until AddSubviews enumerates the
            // sequence; that enumeration is what populates the control fields Bind checks next.
            var contols = CreateControls(Context);

            _container.AddSubviews(contols);

            // Bindings are described and applied before the constraint pass, and they only set
            // control content and visibility, not position.
            var set = (this as TFragment).CreateBindingSet<TFragment, TViewModel>();

            Bind(set);

            set.Apply();

            // Clone copies the container's current children and their layout params, so it must
            // run after AddSubviews. ApplyTo then writes the edited constraints back onto those
            // same children.
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(_container);

            SetupConstraints(constraintSet);

            constraintSet.ApplyTo(_container);

            return view;
        }

       

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Runs after OnCreateView has applied the ConstraintSet, so the fixed pixel size
            // written here is set on the video view's layout params after the constraint pass.
            MeasureVideoViewDimensions();
        }

        /// <summary>
        /// The order of the yields is the order the controls are added to the container; vertical
        /// placement comes from the constraints, not from this order.
        /// </summary>
        protected virtual IEnumerable<View> CreateControls(Context context)
        {
            yield return CreateNavigationBar(context);
            yield return CreateTitleControl(context);
            yield return CreateDescriptionControl(context);
            yield return CreateImageControl(context);
            yield return CreateVideoView(context);
            yield return CreatePrimaryButtonControl(context);
        }

        protected virtual View CreateNavigationBar(Context context)
        {
            // The cast truncates dp-to-pixel results. For example, at a display density of 2.75,
            // 55 dp is 151.25 and becomes a bar 151 px high.
            int heightInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 55, Resources.DisplayMetrics);

            _navigationBar = new ConstraintLayout(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, heightInPixels)
            };

            int iconSizeInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, Resources.DisplayMetrics);

            _navigationBarLeftButton = new Gandalf.Droid.Shared.ViewControls.ButtonControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, iconSizeInPixels)
            };

            _navigationBarRightButton = new Gandalf.Droid.Shared.ViewControls.ButtonControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, iconSizeInPixels)
            };

            _navigationBarTitle = new HeaderControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };

            int dividerHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);

            _navigationBarBottomSeparator = new Android.Views.View(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, dividerHeight)
            };

            // The buttons, title and separator are children of the navigation bar, not of the
            // container. For that reason they are positioned by the bar's own ConstraintSet in
            // SetupNavigationBarConstraints.
            _navigationBar.AddView(_navigationBarLeftButton);
            _navigationBar.AddView(_navigationBarRightButton);
            _navigationBar.AddView(_navigationBarTitle);

            _navigationBar.AddView(_navigationBarBottomSeparator);

            return _navigationBar;
        }

        protected virtual View CreateTitleControl(Context context)
        {
            return _titleLabel = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };
        }

        protected virtual View CreateDescriptionControl(Context context)
        {
            return _descriptionLabel = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };
        }

        protected virtual View CreateImageControl(Context context)
        {
            return _imageView = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };
        }

        /// <summary>
        /// The video is pinned directly under the navigation bar and centred horizontally. Its
        /// height is 30% of the parent, and the 1:1 ratio makes its width equal that height.
        /// </summary>
        protected virtual void SetupVideoConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_videoView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            // Percent height only takes effect because CreateVideoView gives the view a
            // match-constraint (0) height.
            constraintSet.ConstrainPercentHeight(_videoView.Id, 0.3f);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_videoView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.SetHorizontalBias(_videoView.Id,0.5f);
            constraintSet.SetDimensionRatio(_videoView.Id, "1:1");
        }

        protected virtual View CreateVideoView(Context context)
        {
            return _videoView = new VideoViewTexture(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };
        }

        protected virtual View CreatePrimaryButtonControl(Context context)
        {
            int heightInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 55, Resources.DisplayMetrics);

            // Width 0 lets ConstrainPercentWidth in SetupPrimaryButtonConstraints set the button
            // to 95% of the container width.
            return _primaryButton = new Gandalf.Droid.Shared.ViewControls.ButtonControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, heightInPixels)
            };
        }

        protected virtual void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            // Theme and BackgroundColor are bound on the fragment itself, so their setters run
            // whenever the view model's values change. The colour value is converted to an Android
            // colour first.
            set.Bind()
                .For(v => v.Theme)
                .To(vm => vm.AppTheme);

            set.Bind()
                .For(v => v.BackgroundColor)
                .To(vm => vm.BackgroundColor)
                .WithConversion<DroidColorFromColorValueConverter>();

            // Every control binding is guarded, so a subclass that overrides a Create method to
            // skip a control still binds the rest. The image's content and visibility both follow
            // ImagePath.
            if (_imageView != null)
            {
                set.Bind(_imageView)
                .For(v => v.BindResourceName())
                .To(vm => vm.ImagePath);

                set.Bind(_imageView)
                   .For(v => v.BindVisible())
                   .To(vm => vm.ImagePath);
            }


            if (_videoView != null)
            {
                // The video's source and visibility both follow AnimationPath, and looping follows
                // LoopAnimation.
                set.Bind(_videoView)
                   .For(v => v.BindVideoSource())
                   .To(vm => vm.AnimationPath);

                set.Bind(_videoView)
                   .For(v => v.BindVisible())
                   .To(vm => vm.AnimationPath);

                set.Bind(_videoView)
                   .For(v => v.Looping)
                   .To(vm => vm.LoopAnimation);
            }

            if (_titleLabel != null)
            {
                set.Bind(_titleLabel)
                   .To(vm => vm.Title);

                set.Bind(_titleLabel)
                   .For(v => v.BindVisible())
                   .To(vm => vm.Title);
            }

            if (_descriptionLabel != null)
            {
                set.Bind(_descriptionLabel)
                   .To(vm => vm.Description);

                set.Bind(_descriptionLabel)
                   .For(v => v.BindVisible())
                   .To(vm => vm.Description);

            }

            if (_primaryButton != null)
            {
                // Visibility flags for the button and navigation controls go through
                // VisibilityValueConverter so a view-model value can drive the Android Visibility
                // property.
                set.Bind(_primaryButton)
                   .To(vm => vm.PrimaryAction);

                set.Bind(_primaryButton)
                   .For(v => v.Visibility)
                   .To(vm => vm.PrimaryActionVisible)
                   .WithConversion<VisibilityValueConverter>();
            }

            if (_navigationBar != null)
            {
                set.Bind(_navigationBar)
                   .For(v => v.Visibility)
                   .To(vm => vm.NavigationBarVisible)
                   .WithConversion<VisibilityValueConverter>();
            }

            if (_navigationBarTitle != null)
            {
                // Binds the header's inner _title control rather than the header itself. The demo
                // label below is bound only when the header exposes one.
                set.Bind(_navigationBarTitle._title)
                   .To(vm => vm.NavigationBarTitleLabel);
            }

            if (_navigationBarTitle?._demoLabel != null)
            {
                set.Bind(_navigationBarTitle._demoLabel)
                .To(vm => vm.DemoModeViewModel);
            }

            if (_navigationBarLeftButton != null)
            {
                set.Bind(_navigationBarLeftButton)
                   .To(vm => vm.LeftNavigationBarAction);

                set.Bind(_navigationBarLeftButton)
                   .For(v => v.Visibility)
                   .To(vm => vm.LeftNavigationBarActionVisible)
                   .WithConversion<VisibilityValueConverter>();
            }

            if (_navigationBarRightButton != null)
            {
                set.Bind(_navigationBarRightButton)
                    .To(vm => vm.RightNavigationBarAction);

                set.Bind(_navigationBarRightButton)
                   .For(v => v.Visibility)
                   .To(vm => vm.RightNavigationBarActionVisible)
                   .WithConversion<VisibilityValueConverter>();

            }
            
        }


        #region Constraints

        /// <summary>
        /// Order matters where one control is anchored to another. The title hangs from the image's
        /// bottom and the description from the title's bottom, so overriding one method can shift
        /// the controls below it.
        /// </summary>
        protected virtual void SetupConstraints(ConstraintSet constraintSet)
        {
            SetupNavigationBarConstraints(constraintSet);
            SetupImageConstraints(constraintSet);
            SetupVideoConstraints(constraintSet);
            SetupTitleConstraints(constraintSet);
            SetupDescriptionConstraints(constraintSet);
            SetupPrimaryButtonConstraints(constraintSet);
        }


        protected virtual void SetupNavigationBarConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_navigationBar.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            constraintSet.Connect(_navigationBar.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_navigationBar.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            // A separate ConstraintSet is cloned from the navigation bar because its children live
            // in that layout. The outer set passed in only positions the bar inside the container.
            ConstraintSet navigationBarConstraintSet = new ConstraintSet();
            navigationBarConstraintSet.Clone(_navigationBar);

            // With top and bottom both connected to the parent, a vertical bias of 0.7 puts 70% of
            // the free space above each child, so the buttons and title sit below centre. Despite
            // its name, horizontalBias is used as a 10 dp start/end margin in pixels.
            float verticalBias = 0.7f;
            int horizontalBias = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
            navigationBarConstraintSet.Connect(_navigationBarLeftButton.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            navigationBarConstraintSet.Connect(_navigationBarLeftButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, horizontalBias);
            navigationBarConstraintSet.Connect(_navigationBarLeftButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            navigationBarConstraintSet.SetVerticalBias(_navigationBarLeftButton.Id, verticalBias);

            navigationBarConstraintSet.Connect(_navigationBarRightButton.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            navigationBarConstraintSet.Connect(_navigationBarRightButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, horizontalBias);
            navigationBarConstraintSet.Connect(_navigationBarRightButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            navigationBarConstraintSet.SetVerticalBias(_navigationBarRightButton.Id, verticalBias);

            navigationBarConstraintSet.Connect(_navigationBarTitle.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            navigationBarConstraintSet.Connect(_navigationBarTitle.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            // The title spans from the left button's end to the right button's start. Because its
            // width is 0, it fills exactly the gap between them.
            navigationBarConstraintSet.Connect(_navigationBarTitle.Id, ConstraintSet.Start, _navigationBarLeftButton.Id, ConstraintSet.End);
            navigationBarConstraintSet.Connect(_navigationBarTitle.Id, ConstraintSet.End, _navigationBarRightButton.Id, ConstraintSet.Start);
            navigationBarConstraintSet.SetVerticalBias(_navigationBarTitle.Id, verticalBias);

            // The separator is only connected at the bottom, so it stays as a full-width line
            // along the bar's lower edge.
            navigationBarConstraintSet.Connect(_navigationBarBottomSeparator.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            navigationBarConstraintSet.Connect(_navigationBarBottomSeparator.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            navigationBarConstraintSet.Connect(_navigationBarBottomSeparator.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            navigationBarConstraintSet.ApplyTo(_navigationBar);
        }

        protected virtual void SetupImageConstraints(ConstraintSet constraintSet)
        {
            // The image sits 50 dp below the navigation bar, and its height is 30% of the
            // container. The video is also anchored to the bar's bottom, so the two overlap in the
            // same area.
            int topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Resources.DisplayMetrics);

            constraintSet.Connect(_imageView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, topMargin);
            constraintSet.ConstrainPercentHeight(_imageView.Id, 0.3f);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_imageView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.SetHorizontalBias(_imageView.Id, 0.5f);
        }

        protected virtual void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            int topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title is placed 25 dp below the image and takes 80% of the container width,
            // centred with bias 0.5.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _imageView.Id, ConstraintSet.Bottom, topMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        protected virtual void SetupDescriptionConstraints(ConstraintSet constraintSet)
        {
            int topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Resources.DisplayMetrics);

            // The description follows the title 20 dp lower and is 90% of the container width. It
            // sets no bias, so the constraint default applies.
            constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.Top, _titleLabel.Id, ConstraintSet.Bottom, topMargin);
            constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_descriptionLabel.Id, 0.9f);
        }

        protected virtual void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            int bottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 6, Resources.DisplayMetrics);

            // The button is anchored to the container's bottom with a 6 dp margin, independent of
            // the content above it.
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, bottomMargin);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }
        #endregion

        protected int GetScreenWidth()
        {
            // Reads the system-wide display metrics rather than the activity's, so the values are
            // the full display size in pixels.
            return Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
        }

          protected int GetScreenHeight()
        {
            return Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
        }

        /// <summary>
        /// Uses 2.5 as the width-to-height ratio, which replaces the 1:1 shape set by
        /// SetupVideoConstraints once this runs.
        /// </summary>
        protected virtual void MeasureVideoViewDimensions()
        {

            var layoutParams = _videoView.LayoutParameters;
            // Height is 20% of the screen height, capped so the width fits the screen width. Width
            // is then 2.5 times that height. For a 1080×2000 screen: min(400, 432) = 400 px high,
            // 1000 px wide.
            int maxHeight = (int)(GetScreenHeight() * 0.2);
            int maxWidth = GetScreenWidth();
            layoutParams.Height = Math.Min(maxHeight, (int)(maxWidth / 2.5));

            // The width is derived from the capped height, so it never exceeds the screen width
            // beyond the rounding from the integer casts.
            layoutParams.Width = (int)(layoutParams.Height * 2.5);

            // The modified params are assigned back so the view picks up the new size on its next
            // layout pass.
            _videoView.LayoutParameters = layoutParams;
        }

    }
}
