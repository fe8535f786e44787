/*
 * Runs the NPS rating dialog: a seek bar with eleven score labels, 0 to 10, and a low and a high
 * caption, all added into the custom container of the base NPS dialog.
 * AddCustomContainerControlContent inflates and builds the controls, and Bind connects the
 * captions and the seek bar's Progress to the view model. SetupCustomControlConstraints places
 * them using margins from the view model, and OnViewCreated subscribes to progress changes. Each
 * change repaints the score labels so that every score up to the chosen one turns white. The
 * Register attribute fixes the Java class name the Android runtime uses for this type.
 */
using System;
using Android.Views;
using Android.OS;
using Gandalf.ViewModels.NPS;
using MvvmCross.Binding.BindingContext;
using Android.Widget;
using System.Collections.Generic;
using Gandalf.Droid.Extensions;
using Android.Runtime;
using Gandalf.Droid.Shared.ViewControls;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Content;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.NPS;

namespace Gandalf.Droid.Areas.Base
{
    [Register("gandalf.droid.areas.base.NPSDialogFragment")]
    public class NPSRatingDialogFragment : NPSBaseDialogFragment<NPSRatingDialogFragment, NPSRatingDialogViewModel>
    {
        #region Constructors

        public NPSRatingDialogFragment() : base()
        {
        }

        public NPSRatingDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Private Members

        private View _npsProgressBar;
        private SeekBar _npsScoreBar;

        private LabelControl _lowLabel;
        private LabelControl _highLabel;
        /// <summary>
        /// The index equals the score: labels are added in order 0 to 10, and DrawNPSScoreBar
        /// compares each index with the progress.
        /// </summary>
        private readonly List<LabelControl> _npsScores = new List<LabelControl>();

        #endregion

        #region Properties

        public bool IsPrimaryButtonEnabled
        {
            get => _primaryButton.Enabled;
            // Setting the flag also recolours the button label with the light theme's normal or
            // disabled colour, so the two stay in step.
            set
            {
                _primaryButton.Enabled = value;
                var enabledColor = _primaryButton.Enabled
                                    ? SharedThemeManager.LightTheme.ButtonStyle.NormalColor.ToDroidColor()
                                    : SharedThemeManager.LightTheme.ButtonStyle.DisabledColor.ToDroidColor();
                _primaryButton.Label.SetTextColor(enabledColor);
            }
        }

        #endregion

        #region BaseAppCompatDialogFragment overrides

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Depends on AddCustomContainerControlContent having assigned _npsScoreBar before this
            // point.
            _npsScoreBar.ProgressChanged += NpsScoreBar_ProgressChanged;

            var selectedScore = ViewModel.SelectedScore;
            // A score of -1 or less means nothing is selected yet, so the labels keep their
            // default colour. Otherwise the stored score becomes the secondary progress and the
            // labels are repainted; for example, 4 turns labels 0 to 4 white.
            if (selectedScore > -1)
            {
                _npsScoreBar.SecondaryProgress = selectedScore;
                DrawNPSScoreBar(selectedScore);
            }
        }

        #endregion

        #region Protected methods

        protected override void AddCustomContainerControlContent(Context context)
        {
            // Inflated with no parent, so the layout parameters of the inflated root are not
            // applied. _npsProgressBar gets its own parameters further down, before it is added to
            // the container.
            var npsLayout = LayoutInflater.From(Context).Inflate(Resource.Layout.fragment_dialog_nps_custom_content, null);
            _npsProgressBar = npsLayout.FindViewById<ConstraintLayout>(Resource.Id.npsProgressBar);
            _npsScoreBar = npsLayout.FindViewById<SeekBar>(Resource.Id.npsScoreBar);

            _lowLabel = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                Background = CreateRoundedLabelDrawable()
            };
            // Padding here is in pixels, not density units.
            _lowLabel.SetPadding(5, 5, 5, 5);

            _highLabel = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                Background = CreateRoundedLabelDrawable()
            };
            _highLabel.SetPadding(5, 5, 5, 5);

            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore0));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore1));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore2));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore3));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore4));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore5));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore6));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore7));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore8));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore9));
            _npsScores.Add(npsLayout.FindViewById<LabelControl>(Resource.Id.npsScore10));

            // Every score starts in the theme's title colour, and DrawNPSScoreBar later turns the
            // selected ones white.
            foreach (var npsScore in _npsScores)
            {
                SetTextViewTextColor(npsScore, SharedThemeManager.LightTheme.TitleText.ToDroidColor());
            }

            // A width of 0 lets the constraints stretch the bar between the parent's left and
            // right, and its height is fixed later by ConstrainHeight.
            _npsProgressBar.LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
            _customContainer.AddView(_npsProgressBar);
            _customContainer.AddView(_lowLabel);
            _customContainer.AddView(_highLabel);
        }

        protected override void Bind(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<NPSRatingDialogFragment, NPSRatingDialogViewModel> set)
        {
            base.Bind(set);
            set.Bind(_lowLabel).To(vm => vm.MinLabel);
            set.Bind(_highLabel).To(vm => vm.MaxLabel);
            // SelectedScore is bound to the seek bar's Progress, while colouring is left to the
            // ProgressChanged handler.
            set.Bind(_npsScoreBar).For(v => v.Progress).To(vm => vm.SelectedScore);
        }

        protected override void SetupCustomControlConstraints(ConstraintSet constraintSet)
        {
            // View model margins and sizes are in dp and are converted to whole pixels. The cast
            // truncates: for example, 10 dp at density 2.625 gives 26.25, which becomes 26.
            var progressBarTopMarginInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.ProgressBarTopMargin, Resources.DisplayMetrics);
            var progressBarHeightInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.ProgressBarHeight, Resources.DisplayMetrics);

            constraintSet.Connect(
                _npsProgressBar.Id, ConstraintSet.Top,
                _customContainer.Id, ConstraintSet.Top,
                progressBarTopMarginInPx);

            constraintSet.Connect(
                    _npsProgressBar.Id, ConstraintSet.Left,
                    ConstraintSet.ParentId, ConstraintSet.Left);

            constraintSet.Connect(
                    _npsProgressBar.Id, ConstraintSet.Right,
                    ConstraintSet.ParentId, ConstraintSet.Right);

            constraintSet.ConstrainHeight(_npsProgressBar.Id, progressBarHeightInPx);

            var minLabelLeftMarginInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.MinLabelLeftMargin, Resources.DisplayMetrics);
            var minLabelTopMarginInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.MinLabelTopMargin, Resources.DisplayMetrics);

            // The low caption sits under the bar at the min top margin, with its left edge inset
            // from the parent and its bottom tied to the parent's bottom.
            constraintSet.Connect(
                _lowLabel.Id, ConstraintSet.Top,
                _npsProgressBar.Id, ConstraintSet.Bottom,
                minLabelTopMarginInPx);

            constraintSet.Connect(
                _lowLabel.Id, ConstraintSet.Left,
                ConstraintSet.ParentId, ConstraintSet.Left,
                minLabelLeftMarginInPx);

            constraintSet.Connect(
                            _lowLabel.Id, ConstraintSet.Bottom,
                            ConstraintSet.ParentId, ConstraintSet.Bottom);

            var maxLabelRightMarginInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.MaxLabelRightMargin, Resources.DisplayMetrics);

            // The high caption reuses the min label top margin, so both captions start the same
            // distance below the bar. Only its right margin comes from MaxLabelRightMargin.
            constraintSet.Connect(
                _highLabel.Id, ConstraintSet.Top,
                _npsProgressBar.Id, ConstraintSet.Bottom,
                minLabelTopMarginInPx);

            constraintSet.Connect(
                _highLabel.Id, ConstraintSet.Right,
                ConstraintSet.ParentId, ConstraintSet.Right,
                maxLabelRightMarginInPx);

            constraintSet.Connect(
                _highLabel.Id, ConstraintSet.Bottom,
                ConstraintSet.ParentId, ConstraintSet.Bottom);

        }

        #endregion

        #region Private Methods

        private void DrawNPSScoreBar(int progress)
        {
            // Labels at an index up to and including progress turn white, and the rest get the
            // title colour. For example, progress 7 whitens 0 to 7 and resets 8 to 10.
            for (int i = 0; i < _npsScores.Count; ++i)
            {
                SetTextViewTextColor(_npsScores[i], i <= progress
                    ? Color.White
                    : SharedThemeManager.LightTheme.TitleText.ToDroidColor());
            }
        }

        private void SetTextViewTextColor(LabelControl label, Color color)
        {
            // The text style is reapplied with every colour change.
            label.SetTextStyle(SharedThemeManager.LightTheme.FontStyles.BodyTextFootnote);
            label.SetTextColor(color);
        }

        #endregion

        #region Event handlers

        private void NpsScoreBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            // Secondary progress follows the thumb for scores 0 to 9 only. At 10 it keeps whatever
            // value it had before.
            if(e.Progress < 10)
            {
                //we allow the last score not to be set as the secondary progress
                e.SeekBar.SecondaryProgress = e.Progress;
            }

            // Labels are repainted for every progress value, including 10.
            DrawNPSScoreBar(e.Progress);
        }

        #endregion

        /// <summary>
        /// Each call builds a new drawable, so the two captions get separate instances. The corner
        /// radius of 5 is in pixels, and the fill comes from the view model's LabelBackgroundColor.
        /// </summary>
        protected virtual Drawable CreateRoundedLabelDrawable()
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Rectangle);
            drawable.SetCornerRadius(5);
            drawable.SetColor(ViewModel.LabelBackgroundColor.ToDroidColor().ToArgb());

            return drawable;
        }
    }
}
