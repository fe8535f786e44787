using System;

namespace CyveZo.App.Common.Extensions
{
    public static class NumberExtensions
    {
        /// <summary>
        /// The value limited to the range [min, max].
        /// </summary>
        public static float Clamp(this float value, float min, float max) => Math.Clamp(value, min, max);

        public static int Clamp(this int value, int min, int max) => Math.Clamp(value, min, max);

        /// <summary>
        /// The multiple of step nearest to the value (halves away from zero); a step of 0 leaves the value as it is.
        /// </summary>
        public static int RoundToMultipleOf(this int value, int step) =>
            step == 0 ? value : (int)Math.Round(value / (double)step, MidpointRounding.AwayFromZero) * step;
    }
}
