/*
 * A one-way MvvmCross target binding that sets a CardView's background to a ColorDrawable built
 * from the bound Color.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.CardView.Widget;
using CardView = AndroidX.CardView.Widget.CardView;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Gandalf.Droid.Cross.Bindings;

public class CardBackGroundColorBinding : MvxAndroidTargetBinding
{
    public override Type TargetValueType { get; } = typeof(Color);

    public CardBackGroundColorBinding(CardView cardView) : base(cardView)
    {
    }

    /// <summary>
    /// The value is unboxed as Color, so any other type or a null value throws here.
    /// </summary>
    protected override void SetValueImpl(object target, object value)
    {
        ((CardView)target).Background = new ColorDrawable((Color)value);
    }

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
}
