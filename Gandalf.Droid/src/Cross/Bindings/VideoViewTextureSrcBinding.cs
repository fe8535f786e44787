/*
 * A one-way binding that turns a bound video name into a file name and hands it to
 * VideoViewTexture.SetSourceVideo. SetValue is overridden, so SetValueImpl does nothing. A blank
 * name is logged and ignored. Any exception, including a non-string value failing the cast, is
 * caught and logged.
 */
using System;
using Gandalf.Droid.Areas.Personal.Learning;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Cross.Bindings;

public class VideoViewTextureSrcBinding : MvxAndroidTargetBinding
{
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<VideoViewTextureSrcBinding>();

    private readonly VideoViewTexture videoViewTexture;
    private const string VideoExtension = "mp4";
    public VideoViewTextureSrcBinding(VideoViewTexture vvt) : base(vvt)
    {
        videoViewTexture = vvt;
    }

    public override void SetValue(object value)
    {
        try
        {
            string resourceName = (string)value;
            // A null, empty or whitespace name keeps the current video and only logs.
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                Logger.Error("Couldn't fint video resource with name: {0}.", resourceName);
                return;
            }

            // The extension is always appended, so the bound name must not include it; for
            // example, "intro" becomes "intro.mp4".
            resourceName = resourceName + $".{VideoExtension}";
            videoViewTexture.SetSourceVideo(resourceName);
        }
        catch (Exception ex)
        {
            Logger.Error("Error in VideoViewTextureSrcBinding.SetValue with value '{0}' and error message {1}.", value, ex.Message);
        }
    }

    protected override void SetValueImpl(object target, object value)
    {
    }

    public override Type TargetValueType  => typeof(VideoViewTexture);
    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
}
