/*
 * A one-way binding that takes a drawable resource name and shows that drawable in an ImageView.
 * SetValue clears the image for a null, empty or whitespace name. Otherwise it resolves the name
 * to a resource id through DrawableHelper, loads the drawable, and passes it through the virtual
 * TransformDrawable hook before setting it. Subclasses such as BlurredImageSrcBinding override
 * that hook. Every exception in SetValue is caught and logged, so a failed update leaves the view
 * as it was.
 */
using System;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.Core.Content;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Cross.Bindings
{
    public class ImageSrcBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Protected so that subclasses can read the view's Context and Resources in
        /// TransformDrawable.
        /// </summary>
        protected readonly ImageView _imageView;
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ImageSrcBinding>();

        public ImageSrcBinding(ImageView imageView) : base(imageView)
        {
            _imageView = imageView;
        }

        public override void SetValue(object value)
        {
            try
            {
                // A non-string value throws an InvalidCastException here, which the catch below
                // logs.
                var resourceName = (string)value;
                if (string.IsNullOrWhiteSpace(resourceName))
                {
                    _imageView.SetImageDrawable(null);
                    return;
                }

                var resourceId = DrawableHelper.GetDrawableId(resourceName);
                // A zero id is only logged. Execution still reaches GetDrawable, and whatever that
                // throws is caught below.
                if (resourceId == 0)
                {
                    Logger.Error("Couldn't fint image drawable with name: {0}.", resourceName);
                }

                using (var drawable = ContextCompat.GetDrawable(_imageView.Context, resourceId))
                {
                    _imageView.SetImageDrawable(TransformDrawable(drawable));
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error in ImageSrcBinding.SetValue with value '{0}' and error message {1}.", value, ex.Message);
            }
        }
        
        /// <summary>
        /// Identity by default; overrides return a replacement drawable built from src.
        /// </summary>
        protected virtual Drawable TransformDrawable(Drawable src) => src;

        // This binder assumes that the view will pass an imagename and convert it to resourceId here.
        protected override void SetValueImpl(object target, object value)
        {
        }
        
        public override Type TargetValueType => typeof(Android.Widget.ImageView);
        
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    }
}
