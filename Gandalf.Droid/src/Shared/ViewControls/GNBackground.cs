/*
 * An image control that stretches its image to fill its bounds on both axes, ignoring aspect
 * ratio. Its background colour and image are bound by property name from a FrameBackground view
 * model.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/GNBackground")]
    public class GNBackground : ImageBase<GNBackground, FrameBackground>
    {
        public GNBackground(Context context) : base(context) { Initialize(); }
        public GNBackground(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public GNBackground(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        void Initialize()
        {
            this.SetScaleType(ImageView.ScaleType.FitXy);
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<GNBackground, FrameBackground> set)
        {
            set.Bind().For("BackgroundColor").To(vm => vm.BackgroundColor);
            set.Bind().For("ImageSrc").To(vm => vm.BackgroundImage);
        }
    }
}
