// Stand-in for Microsoft.Maui Essentials: the Microsoft.Maui.Media namespace (imported by the app's audio driver), with its speech options.
namespace Microsoft.Maui.Media
{
    public class SpeechOptions
    {
        public float? Pitch { get; set; }
        public float? Volume { get; set; }
    }
}
