namespace Gandalf.Wearables
{
    /// <summary>
    /// The advanced (sound enhancer) feature an entry of a program's advanced features describes.
    /// </summary>
    public class FeatureType : OpenEnum<int>
    {
        public static readonly FeatureType Speech = new FeatureType(0, "Speech");
        public static readonly FeatureType Noise = new FeatureType(1, "Noise");
        public static readonly FeatureType Wind = new FeatureType(2, "Wind");

        private FeatureType(int rawValue, string displayValue) : base(rawValue, displayValue)
        {
        }
    }
}
