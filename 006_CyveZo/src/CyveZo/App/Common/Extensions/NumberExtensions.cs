using System;

namespace CyveZo.App.Common.Extensions
{
    public static class NumberExtensions
    {
        /// <summary>
        /// The value limited to the range [min, max].
        /// </summary>
        public static float Clamp(this float value, float min, float max) => Math.Clamp(value, min, max);
    }
}
