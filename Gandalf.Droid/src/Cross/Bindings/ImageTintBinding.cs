/*
 * A one-way binding that tints an ImageView's image with the bound Color via the TintImage
 * extension. The value must unbox as Color, so null or another type throws.
 */
using System;
using Android.Graphics;
using Android.Widget;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Gandalf.Droid.Cross.Bindings
{
    public class ImageTintBinding : MvxAndroidTargetBinding
    {
        public ImageTintBinding(ImageView imageView) : base(imageView)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            ((ImageView)target).TintImage((Color)value);
        }
        
        public override Type TargetValueType => typeof(Color);
        
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    }
}
