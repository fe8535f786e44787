namespace Gandalf.Utils
{
    public static class VolumeMapper
    {
        /// <summary>
        /// Maps a float (0-1) slider value to an audio volume (1-13).
        /// </summary>
        public static int FromSliderToUi(float sliderVolumeValue)
            => (int)(1 + 12 * sliderVolumeValue);

        /// <summary>
        /// Maps an byte (0-255) volume value to an audio volume (1-13).
        /// </summary>
        public static int FromVolumeToUi(int VolumeValue)            
            => (int)(((VolumeValue) / 255.0f) * 12) + 1;
    }
}
