/*
 * Combines an indicator image, a title label and a separator view, all taken from the
 * gn_control_indicator_label layout, into one control. OnInitializeControl looks the three
 * children up by id. The Image and Title properties then expose the first two, and ShowSeparator
 * toggles the third. OnPrepareControl adds nothing to the binding set, so this control binds
 * nothing itself.
 */
namespace Gandalf.Droid.Shared.ViewControls
{
    using Android.Content;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Gandalf.Droid.Shared.ViewControls.Base;
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.ViewModels;

    [Register("gandalf/droid/shared/viewcontrols/IndicatorLabelControl")]
    public class IndicatorLabelControl : ControlBase<IndicatorLabelControl, MvxViewModel>
    {
        private ImageControl indicatorStateField;

        private LabelControl indicatorTitleField;

        private View indicatorSeparatorField;

        /// <summary>
        /// Backing value for ShowSeparator. It defaults to false, but the separator's visibility
        /// changes only when the setter runs.
        /// </summary>
        private bool _showSeparator;

        public IndicatorLabelControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Wrapper for IndicatorStateField
        /// </summary>
        public ImageControl Image
        {
            get
            {
                return this.indicatorStateField;
            }

            // The value is assigned to the field, so the getter returns the assigned image
            // control.
            set
            {
                this.indicatorStateField = value;
            }
        }

        /// <summary>
        /// Wrapper for IndicatorTitleField
        /// </summary>
        public LabelControl Title
        {
            get
            {
                return this.indicatorTitleField;
            }

            set
            {
                this.indicatorTitleField = value;
            }
        }

        public bool ShowSeparator
        {
            get => this._showSeparator;

            set
            {
                this._showSeparator = value;
                // Applied at once, which needs OnInitializeControl to have filled
                // indicatorSeparatorField; before that call the field is null.
                this.UpdateSeperatorVisibility();
            }
        }

        protected override void OnInitializeControl()
        {
            this.indicatorStateField = this.CreateIndicatorStateFieldField();
            this.indicatorTitleField = this.CreateIndicatorTitleField();
            this.indicatorSeparatorField = this.CreateIndicatorSeparatorField();
        }

        /// <summary>
        /// Left empty: this control adds no bindings to the set.
        /// </summary>
        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<IndicatorLabelControl, MvxViewModel> set)
        {
        }

        protected override int ResourceLayoutId
        {
            get { return Resource.Layout.gn_control_indicator_label; }
        }

        private ImageControl CreateIndicatorStateFieldField()
        {
            return this.FindViewById<ImageControl>(Resource.Id.gn_control_indicator_state_field);
        }

        private LabelControl CreateIndicatorTitleField()
        {
            return this.FindViewById<LabelControl>(Resource.Id.gn_control_indicator_title_field);
        }

        private View CreateIndicatorSeparatorField()
        {
            return this.FindViewById<View>(Resource.Id.gn_control_indicator_separator_field);
        }

        /// <summary>
        /// Hiding uses Invisible rather than Gone, so the separator keeps its space in the layout
        /// while it is hidden.
        /// </summary>
        private void UpdateSeperatorVisibility()
        {
            if (this.ShowSeparator)
            {
                this.indicatorSeparatorField.Visibility = ViewStates.Visible;
            }
            else
            {
                this.indicatorSeparatorField.Visibility = ViewStates.Invisible;
            }
        }
    }
}
