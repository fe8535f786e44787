/*
 * A one-way binding that applies a bound FontStyle to a TextView through SetTextStyle. SetValue is
 * overridden directly; null values leave the current style unchanged, and SetValueImpl is left
 * empty.
 */
using System;
using Android.Widget;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Gandalf.Droid.Cross.Bindings
{
    public class FontStyleBinding : MvxAndroidTargetBinding
    {
        private readonly TextView TextView;
        public FontStyleBinding(TextView textview) : base(textview) { TextView = textview; }

        public override void SetValue(object value)
        {
            if (value == null)
                return;

            // A non-null value that is not a FontStyle throws here.
            var fontStyle = (FontStyle)value;
            TextView.SetTextStyle(fontStyle);
        }

        protected override void SetValueImpl(object target, object value) { }
        public override Type TargetValueType => typeof(TextView);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
    }
}
