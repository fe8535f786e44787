/*
 * Binds a boolean to a view's visibility. True shows the view; false makes it Invisible, so it
 * still takes up layout space, unlike Gone.
 */
using System;
using Android.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Gandalf.Droid.Cross.Bindings
{
    public class GNVisibleTargetBinding : MvxAndroidTargetBinding
    {
        public GNVisibleTargetBinding(object target) : base(target)
        {
        }

        public override Type TargetValueType => typeof(bool);
        
        protected override void SetValueImpl(object target, object value)
        {
            // A target that is not a View is ignored.
            if (target is View view)
            {
                view.Visibility = value.ConvertToBoolean() ? ViewStates.Visible : ViewStates.Invisible;
            }
        }
    }
}
