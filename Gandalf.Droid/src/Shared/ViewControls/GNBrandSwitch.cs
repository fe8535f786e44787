/*
 * A Switch whose thumb and track are tinted from the dark theme: brand colour when checked,
 * slider-track colour otherwise. Every constructor, including the one for Java-created instances,
 * applies the tints.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("GNBrandSwitch")]
    public class GNBrandSwitch : Switch
    {
        public GNBrandSwitch(Context context) : base(context)
        {
            Initialize();
        }

        public GNBrandSwitch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public GNBrandSwitch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public GNBrandSwitch(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        protected GNBrandSwitch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        /// <summary>
        /// Each ColorStateList takes the first state set that matches. The empty set matches any
        /// state, so it has to come after the checked set to act as the fallback.
        /// </summary>
        void Initialize()
        {
            //inner circle states
            ThumbTintList = new ColorStateList(
                new[]
                {
                    new[] { Android.Resource.Attribute.StateChecked },
                    new int[] { },
                },
                new[]
                {
                    SharedThemeManager.DarkTheme.Brand.ToRGB(),
                    SharedThemeManager.DarkTheme.SliderTrack.ToRGB(),
                });

            //outer bar track states
            TrackTintList = new ColorStateList(
                new[]
                {
                    new[] { Android.Resource.Attribute.StateChecked },
                    new int[] { },
                },
                new[]
                {
                    SharedThemeManager.DarkTheme.Brand.ToRGB(),
                    SharedThemeManager.DarkTheme.SliderTrack.ToRGB(),
                });
        }
    }
}
