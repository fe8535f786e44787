/*
 * A horizontal row with a label and an image, centred vertically. Construction picks the order of
 * the two views and their spacing from a LabelPlacement. Binding sets the label text, the image
 * source and a Click command from a CheckboxViewModel.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/GNCheckbox")]
    public class GNCheckbox : LinearLayoutBase<GNCheckbox, CheckboxViewModel>
    {
        ImageView _image;
        LabelControl _label;

        LinearLayout.LayoutParams _imageLayoutParams;
        LinearLayout.LayoutParams _labelLayoutParams;

        /// <summary>
        /// Without an explicit placement, the label goes on the left.
        /// </summary>
        public GNCheckbox(Context context) : this(context, LabelPlacement.Left) { }
        public GNCheckbox(Context context, LabelPlacement labelPlacement) : base(context) { Initialize(labelPlacement); }
        public GNCheckbox(Context context, IAttributeSet attrs, LabelPlacement labelPlacement) : base(context, attrs) { Initialize(labelPlacement); }

        void Initialize(LabelPlacement labelPlacement)
        {
            this.Orientation = Orientation.Horizontal;
            this.SetGravity(GravityFlags.CenterVertical);

            _label = new LabelControl(Context);
            _image = new ImageView(Context) { Visibility = ViewStates.Visible };

            _imageLayoutParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            _labelLayoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            SetupViews(labelPlacement);
        }

        /// <summary>
        /// Only Right and Left add children. Any other placement adds neither view, which leaves
        /// the control empty.
        /// </summary>
        void SetupViews(LabelPlacement labelPlacement)
        {
            // Image first, then the label 6 dp to its right; the label's match-parent width fills
            // the rest of the row.
            if (labelPlacement == LabelPlacement.Right)
            {
                _imageLayoutParams.LeftMargin = this.Context.GetPxValue(0);
                _labelLayoutParams.LeftMargin = this.Context.GetPxValue(6);
                this.AddView(_image, _imageLayoutParams);
                this.AddView(_label, _labelLayoutParams);
            }

            // Label first with weight 1, so it takes the remaining width and pushes the image to
            // the right edge, with 16 dp margins.
            if (labelPlacement == LabelPlacement.Left)
            {
                _imageLayoutParams.RightMargin = this.Context.GetPxValue(16);
                _labelLayoutParams.LeftMargin = this.Context.GetPxValue(16);
                _labelLayoutParams.Weight = 1.0f;
                this.AddView(_label, _labelLayoutParams);
                this.AddView(_image, _imageLayoutParams);
            }
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<GNCheckbox, CheckboxViewModel> set)
        {
            // A tap anywhere on the row runs the view model's Click command.
            set.Bind(this).For("Click").To(vm => vm.Click);
            set.Bind(_label).To(vm => vm.Label);
            set.Bind(_image).For("ImageSrc").To(vm => vm.Icon);
        }
    }
}
