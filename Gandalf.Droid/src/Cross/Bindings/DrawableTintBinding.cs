/*
 * A one-way binding that tints a view's background drawable with the bound Color through
 * TintBackgroundDrawable. It overrides SetValue directly, so null values are ignored and
 * SetValueImpl is left empty.
 */
using System;
using Android.Graphics;
using Android.Views;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Gandalf.Droid.Cross.Bindings
{
    public class DrawableTintBinding : MvxAndroidTargetBinding
    {
        private readonly View View;
        public DrawableTintBinding(View view) : base(view) { View = view; }

        /// <summary>
        /// Overriding SetValue bypasses SetValueImpl. A null value is skipped; any non-null value
        /// must unbox as Color.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value != null)
                View.TintBackgroundDrawable((Color)value);
        }
        
        protected override void SetValueImpl(object target, object value) { }
        public override Type TargetValueType => typeof(Android.Widget.ImageView);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }
    }
}
