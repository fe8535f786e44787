/*
 * Builds the row view for a firmware update settings item in code: a label and an image side by
 * side on top, with a button below them. CreateControls creates the three controls and stores them
 * in fields. SetupBindings binds them to the item view model's Label, ImagePath and Button, and
 * SetupConstraints positions them. Both of those read the fields, so they rely on the controls
 * having been created first. The constructor passes the view to InitializeCustomView along with
 * its view model type.
 */
#nullable enable
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using FFImageLoading.Cross;
using Gandalf.Accessory.Settings.Page.ListItems;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Accessory.Settings.Page.ListItems
{
    public class AccessoryFirmwareUpdateItemDroidView : ConstraintLayout, ICustomConstraintLayout<AccessoryFirmwareUpdateItemDroidView, AccessoryFirmwareUpdateItemViewModel>
    {
        #region Privates

        /// <summary>
        /// Filled while CreateControls is enumerated. The constraint methods dereference these
        /// fields with the null-forgiving operator.
        /// </summary>
        private LabelControl? _label;
        private ImageView? _image;
        private ButtonControl? _button;

        #endregion

        #region ICustomDroidView

        public void Initialize()
        {

        }

        /// <summary>
        /// This is an iterator, so each field is assigned only when the caller enumerates up to
        /// that control. A caller that stops early leaves the later fields null.
        /// </summary>
        public IEnumerable<View> CreateControls(Context context)
        {
            yield return _label = LabelControl.CreateDefault(context);

            // Sized 0 by 0 so that the constraints in SetupImage size it from the label's span and
            // the parent's right edge.
            yield return _image = new MvxCachedImageView(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };

            yield return _button = new ButtonControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
        }

        public void SetupBindings(MvxFluentBindingDescriptionSet<AccessoryFirmwareUpdateItemDroidView, AccessoryFirmwareUpdateItemViewModel> set)
        {
            set.Bind(_label).To(vm => vm.Label);

            // The image is loaded by resource name from the view model's ImagePath.
            set.Bind(_image).For(v => v.BindResourceName()).To(vm => vm.ImagePath);

            set.Bind(_button).To(vm => vm.Button);
        }

        public void SetupConstraints(ConstraintSet set)
        {
            SetupLabel(set);
            SetupImage(set);
            SetupButton(set);
        }

        #endregion

        #region Private methods

        private void SetupLabel(ConstraintSet constraintSet)
        {
            // Top margin is 20 and left margin is 25, both through GetPxValue. The bottom is tied
            // to the button's top, but vertical bias 0 keeps the fixed-height label at the top of
            // that span, and horizontal bias 0 keeps the half-width label on the left.
            constraintSet.Connect(_label!.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top, Context!.GetPxValue(20));
            constraintSet.Connect(_label.Id, ConstraintSet.Bottom, _button!.Id, ConstraintSet.Top);
            constraintSet.Connect(_label.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left, Context.GetPxValue(25));
            constraintSet.Connect(_label.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);
            constraintSet.SetHorizontalBias(_label.Id, 0f);
            constraintSet.SetVerticalBias(_label.Id, 0f);
            constraintSet.ConstrainPercentWidth(this._label.Id, 0.5f);
            constraintSet.ConstrainHeight(this._label.Id, Context.GetPxValue(50));
        }

        private void SetupImage(ConstraintSet constraintSet)
        {
            // The image spans from the label's right edge to 50 units short of the parent's right
            // edge, matching the label's top and bottom. FitEnd draws the picture against the end
            // of that box.
            constraintSet.Connect(_image!.Id, ConstraintSet.Left, _label!.Id, ConstraintSet.Right);
            constraintSet.Connect(_image.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right, Context!.GetPxValue(50));
            constraintSet.Connect(_image.Id, ConstraintSet.Top, _label.Id, ConstraintSet.Top);
            constraintSet.Connect(_image.Id, ConstraintSet.Bottom, _label.Id, ConstraintSet.Bottom);
            constraintSet.SetHorizontalBias(_image.Id, 100f);
            constraintSet.SetVerticalBias(_image.Id, 0f);
            _image.SetScaleType(ImageView.ScaleType.FitEnd);
        }

        private void SetupButton(ConstraintSet constraintSet)
        {
            // The button sits 20 units below the label with 30 units beneath it. It takes 90
            // percent of the parent's width and a fixed height of 55 units.
            constraintSet.Connect(_button!.Id, ConstraintSet.Top, _label!.Id, ConstraintSet.Bottom, Context!.GetPxValue(20));
            constraintSet.Connect(_button.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, Context.GetPxValue(30));
            constraintSet.Connect(_button.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left, Context.GetPxValue(20));
            constraintSet.Connect(_button.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right, Context.GetPxValue(20));

            constraintSet.ConstrainPercentWidth(this._button.Id, 0.9f);
            constraintSet.ConstrainHeight(this._button.Id, Context.GetPxValue(55));
        }

        #endregion

        #region IMvxBindingContextOwner

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// DataContext forwards to BindingContext, which must be set before DataContext is read or
        /// written. The null-forgiving operator only silences the compiler.
        /// </summary>
        public object DataContext { get => BindingContext!.DataContext; set => BindingContext!.DataContext = value; }

        #endregion

        public AccessoryFirmwareUpdateItemDroidView(Context context) : base(context)
        {
            this.InitializeCustomView<AccessoryFirmwareUpdateItemDroidView, AccessoryFirmwareUpdateItemViewModel>();
        }
    }
}
