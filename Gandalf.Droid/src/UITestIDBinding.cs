/*
 * One-way MvvmCross target binding that applies a bound string to a view as its test identifier;
 * values that are not strings, or targets that are not views, are ignored.
 */
using Android.Views;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Gandalf.Droid
{
    public class UITestIDBinding : MvxAndroidTargetBinding
    {
        public UITestIDBinding(View target) : base(target)
        {
        }

        public override Type TargetValueType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (target is View view && value is string uiTestID)
                view.SetTestIdentifier(uiTestID);
        }
    }
}
