/*
 * Extends the FitPic base fragment with left and right letter buttons that switch the view model
 * between hearing aid sides, and lays the screen out as a stack anchored to the bottom.
 * CreateControls appends both buttons after the base controls, and SetupConstraints places them
 * afterwards, so the button fields must be set by creation before any constraint method reads
 * them. Each button is visible only when ViewModel.Items holds an item for its side, and the
 * colors chosen at creation mark which side starts out selected. A click restyles both buttons and
 * asks the view model for that side's view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Controls;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers;
using Gandalf.FitPic;
using Gandalf.FitPic.ViewModels;
using AndroidX.ViewPager;
using AndroidX.ViewPager.Widget;
using Com.Yuyakaido.Android.Cardstackview;
using MvvmCross.Binding.BindingContext;
using Android.Content;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.DroidX.RecyclerView;
using Gandalf.Droid.Helpers.Graphics;
using AndroidX.RecyclerView.Widget;
using Gandalf.Droid.Areas.FitPic.Grid;
using Android.Graphics.Drawables;
using System.Numerics;
using Matrix = Android.Graphics.Matrix;
using Gandalf.Droid.Areas.FitPic.Resources;
using Resources = global::Resources;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace Gandalf.Droid.Areas.FitPic.ComparisonReference.Base
{
    /// <summary>
    /// Generic over the concrete fragment and a comparison view model, so subclasses such as the
    /// comparison screen inherit the side buttons and the stacked layout and then add their own
    /// views.
    /// </summary>
    public abstract class
        BaseFitPicComparisonFragment<TFragment, TViewModel> : BaseFitPicFragment<TFragment, TViewModel>
        where TFragment: BaseFitPicComparisonFragment<TFragment , TViewModel>
        where TViewModel : BaseFitPicComparisonViewModel
    {
        /// <summary>
        /// Set in CreateControls and then read by the click handlers and constraint methods; the
        /// comparison subclass also anchors its cards to _rightButton.
        /// </summary>
        protected TextView _leftButton;
        protected TextView _rightButton;

        /// <summary>
        /// Re-evaluated on every access, so it reflects ViewModel.Items at the moment it is read;
        /// in this class it is read only while the buttons are created and while constraints are
        /// set up.
        /// </summary>
        bool HasLeftHI => ViewModel.Items.Any(x => x.HearingSide.Equals(Gandalf.FitPic.HearingSide.Left));
        bool HasRightHI => ViewModel.Items.Any(x => x.HearingSide.Equals(Gandalf.FitPic.HearingSide.Right));

        /// <summary>
        /// Both buttons come after the base controls; where they appear on screen is decided by the
        /// constraint methods, not by this order.
        /// </summary>
        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context)
                .Append(CreateRightButtonControl(context))
                .Append(CreateLeftButtonControl(context));
        }

        View CreateLeftButtonControl(Context context)
        {

            // 45 is passed through GetPxValue and used for both width and height, which makes the
            // button square.
            var buttonWidth = this.Context.GetPxValue(45);

            // Hidden buttons use Invisible rather than Gone, so they keep their place in the
            // layout and views attached to them (the left button, and the comparison cards
            // anchored to the right button) still have a valid anchor.
            _leftButton = new TextView(context)
            {
                Id = View.GenerateViewId(),
                Text = global::Resources.Strings.ProgramItemTopLeftLetter,
                Gravity = GravityFlags.Center,
                TextSize = 15,
                LayoutParameters = new global::Android.Views.ViewGroup.LayoutParams(buttonWidth, buttonWidth),
                Visibility = HasLeftHI ? ViewStates.Visible : ViewStates.Invisible
            };

            _leftButton.Click += LeftButton_Click;
            _leftButton.SetTextColor(Color.White);
            // The left button always starts in the active red style, so when a left aid exists,
            // left is the side selected at first.
            _leftButton.SetBackgroundResource(Resource.Drawable.button_red_round_active_image);

            return _leftButton;
        }

        View CreateRightButtonControl(Context context)
        {
            var buttonWidth = this.Context.GetPxValue(45);

            _rightButton = new TextView(context)
            {
                Id = View.GenerateViewId(),
                Text = global::Resources.Strings.ProgramItemTopRightLetter,
                Gravity = GravityFlags.Center,
                TextSize = 15,
                LayoutParameters = new global::Android.Views.ViewGroup.LayoutParams(buttonWidth, buttonWidth),
                Visibility = HasRightHI ? ViewStates.Visible : ViewStates.Invisible
            };
            _rightButton.Click += RightButton_Click;
            // If a left aid is present, right starts grey on the inactive red background because
            // left is active. With only a right aid, right starts in the active blue style. If
            // neither side exists, right still gets the blue style but stays invisible.
            if (HasLeftHI)
            {
                _rightButton.SetTextColor(Android.Graphics.Color.ParseColor("#4D4D4D"));
                _rightButton.SetBackgroundResource(Resource.Drawable.button_red_round);
            }
            else
            {
                _rightButton.SetTextColor(Color.White);
                _rightButton.SetBackgroundResource(Resource.Drawable.button_blue_round_active_image);
            }

            return _rightButton;
        }

        /// <summary>
        /// Marks left as active and right as inactive, then calls LeftHearingAidView(false) on the
        /// view model.
        /// </summary>
        protected virtual void LeftButton_Click(object sender, EventArgs e)
        {
            this._leftButton.SetTextColor(Color.White);
            _leftButton.SetBackgroundResource(Resource.Drawable.button_red_round_active_image);
            ViewModel.LeftHearingAidView(false);
            this._rightButton.SetTextColor(Android.Graphics.Color.ParseColor("#4D4D4D"));
            _rightButton.SetBackgroundResource(Resource.Drawable.button_red_round);
        }

        /// <summary>
        /// Mirror of LeftButton_Click: right takes the active blue style, and the left button gets
        /// grey text on the blue round background.
        /// </summary>
        protected virtual void RightButton_Click(object sender, EventArgs e)
        {
            this._rightButton.SetTextColor(Color.White);
            _rightButton.SetBackgroundResource(Resource.Drawable.button_blue_round_active_image);
            ViewModel.RightHearingAidView(false);
            this._leftButton.SetTextColor(Android.Graphics.Color.ParseColor("#4D4D4D"));
            _leftButton.SetBackgroundResource(Resource.Drawable.button_blue_round);
        }

        /// <summary>
        /// Runs the base constraints first and then places the two side buttons.
        /// </summary>
        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            SetupLeftButtonConstraints(constraintSet);
            SetupRightButtonConstraints(constraintSet);
        }

        protected virtual void SetupLeftButtonConstraints(ConstraintSet constraintSet)
        {
            var descriptionTopMargin = this.Context.GetPxValue(8);
            var buttonMargin = this.Context.GetPxValue(24);

            // Both buttons sit 8 above the description label, on the same row as the title.
            constraintSet.Connect(_leftButton.Id, (int)ConstraintType.Bottom, _descriptionLabel.Id, (int)ConstraintType.Top, descriptionTopMargin);
            // With both aids, the left button ends 24 before the right button starts; with no
            // right aid, the left button takes the right edge itself, 24 from the parent end.
            if (HasRightHI)
            { 
                constraintSet.Connect(_leftButton.Id, (int)ConstraintType.End, _rightButton.Id, (int)ConstraintType.Start, buttonMargin);
            }
            else
            {
                constraintSet.Connect(_leftButton.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, buttonMargin);
            }
           
        }

        protected virtual void SetupRightButtonConstraints(ConstraintSet constraintSet)
        {
            var descriptionTopMargin = this.Context.GetPxValue(8);
            var buttonMargin = this.Context.GetPxValue(24);

            constraintSet.Connect(_rightButton.Id, (int)ConstraintType.Bottom, _descriptionLabel.Id, (int)ConstraintType.Top, descriptionTopMargin);
            // The right button always sits at the parent end with a margin of 24, whichever aids
            // exist.
            constraintSet.Connect(_rightButton.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, buttonMargin);
        }

        /// <summary>
        /// The title sits 8 above the description and 24 from the parent start, so it occupies the
        /// left of the row whose right side holds the buttons; the buttonMargin value also serves
        /// here as the side inset.
        /// </summary>
        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var descriptionTopMargin = this.Context.GetPxValue(8);
            var buttonMargin = this.Context.GetPxValue(24);
            constraintSet.Connect(_titleLabel.Id, (int)ConstraintType.Bottom, _descriptionLabel.Id, (int)ConstraintType.Top, descriptionTopMargin);
            constraintSet.Connect(_titleLabel.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, buttonMargin);
        }

        /// <summary>
        /// The single value of 24 is used both as the gap above the primary button and as each side
        /// inset.
        /// </summary>
        protected override void SetupDescriptionConstraints(ConstraintSet constraintSet)
        {
            var descriptionTopMargin = this.Context.GetPxValue(24);

            constraintSet.Connect(_descriptionLabel.Id, (int)ConstraintType.Bottom, _primaryButton.Id, (int)ConstraintType.Top, descriptionTopMargin);
            constraintSet.Connect(_descriptionLabel.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, descriptionTopMargin);
            constraintSet.Connect(_descriptionLabel.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, descriptionTopMargin);
        }

        /// <summary>
        /// The primary button sits 8 above the secondary button and is inset 24 from each side.
        /// </summary>
        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            var top = this.Context.GetPxValue(8);
            var side = this.Context.GetPxValue(24);

            constraintSet.Connect(_primaryButton.Id, (int)ConstraintType.Bottom, _secondaryButton.Id, (int)ConstraintType.Top, top);
            constraintSet.Connect(_primaryButton.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, side);
            constraintSet.Connect(_primaryButton.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, side);
        }

        protected override void SetupSecondaryButtonConstraints(ConstraintSet constraintSet)
        {
            // The same inset of 24, but computed with TypedValue.ApplyDimension in dip units from
            // the fragment's display metrics instead of GetPxValue.
            var side = (int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, 24, base.Resources.DisplayMetrics);

            // Pinning the secondary button to the parent bottom anchors the whole stack above it:
            // primary button, then description, then the title and side buttons.
            constraintSet.Connect(_secondaryButton.Id, (int)ConstraintType.Bottom, (int)ParentId.Parent, (int)ConstraintType.Bottom, side);
            constraintSet.Connect(_secondaryButton.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, side);
            constraintSet.Connect(_secondaryButton.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, side);
        }
    }
}
