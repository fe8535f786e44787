/*
 * Displays an image page element centered and unscaled, binding its image name through a converter
 * and its test id, and tinting it only if the element has a colour. The image source and tint come
 * from ImagePageElementViewModel.Image.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class RosImageView : ImageBase<RosImageView, ImagePageElementViewModel>
    {
        public RosImageView(Context context) : base(context)
        {
            Initialize();
        }
        public RosImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public RosImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Center draws the image at its own size in the middle of the view, cropping it if it
            // is larger than the view.
            SetScaleType(ScaleType.Center);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<RosImageView, ImagePageElementViewModel> set)
        {
            set.Bind().For("ImageSrc").To(vm => vm.Image.IconName).WithConversion<DroidAnimateUnselectedValueConverter>();
            set.Bind().For(v => v.BindTestIdentifier()).To(vm => vm.Image.UITestID);

            // The colour is read once when bindings are prepared, so ViewModel and its Image must
            // be non-null here; if the colour is empty then, no Tint binding exists, and later
            // colour changes are not applied.
            if(!ViewModel.Image.CurrentColor.IsEmpty)
            {
                set.Bind().For("Tint").To(vm => vm.Image.CurrentColor);
            }    
        }
    }

}
