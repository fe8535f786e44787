// Stand-in for MvvmCross: an image view's picture set by the name of a drawable resource (For(v => v.BindResourceName())).
using System;
using System.IO;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using MvvmCross.Platforms.Android.Binding.Target;

namespace MvvmCross.Platforms.Android.Binding
{
    public static class MvxImageViewResourceNamePropertyBinding
    {
        public const string ResourceName = "ResourceName";

        public static string BindResourceName(this ImageView view) => ResourceName;
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>Shows the drawable whose resource name (with or without a file extension) is bound; no name clears the image.</summary>
    public class MvxImageViewResourceNameBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewResourceNameBinding(ImageView view) : base(view)
        {
        }

        public override Type TargetValueType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = (ImageView)target;
            var name = value as string;
            if (string.IsNullOrEmpty(name))
            {
                imageView.SetImageDrawable(null);
                return;
            }
            imageView.SetImageResource(MvxResourceIds.Find("@drawable/" + Path.GetFileNameWithoutExtension(name)));
        }
    }
}
