using System;

namespace Gandalf.Extensions
{
    /// <summary>
    /// Adds additional convenience functions to <see cref="TimeSpan"/>
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Multiples the timespan by a factor
        /// </summary>
        /// <param name="timeSpan">A <see cref="TimeSpan"/></param>
        /// <param name="factor">factor to multiply by</param>
        /// <returns>The multiplied timespan</returns>
        public static TimeSpan MultiplyBy(this TimeSpan timeSpan, double factor)
        {
            // Example: 2 s multiplied by 1.5 gives 3 s.
            return TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds * factor);
        }

        /// <summary>
        /// Divides the timespan by a divisor
        /// </summary>
        /// <param name="timeSpan">A <see cref="TimeSpan"/></param>
        /// <param name="divisor">divisor to devide by</param>
        /// <returns>The divided timespan</returns>
        public static TimeSpan DeviceBy(this TimeSpan timeSpan, double divisor)
        {
            // Example: 3 s divided by 2 gives 1.5 s. A divisor of 0 yields an infinite value,
            // which FromMilliseconds rejects with an exception.
            return TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds / divisor);
        }
    }
}
