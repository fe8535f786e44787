/*
 * A one-way binding that sets a ProgressBar's indeterminate tint from a bound Color.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Gandalf.Droid.Cross.Bindings
{
    public class ProgressBarIndeterminateTintBinding : MvxAndroidTargetBinding
    {
        public ProgressBarIndeterminateTintBinding(ProgressBar target) : base(target){}
        public override Type TargetValueType => typeof(Color);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // Both checks must pass. A non-ProgressBar target, a null value or a non-Color value
            // leaves the tint unchanged.
            if (target is ProgressBar pb && value is Color color)
            {
                // ValueOf builds a single-colour list, so every state uses the same tint.
                pb.IndeterminateTintList = ColorStateList.ValueOf(color);
            }
        }
    }
}
