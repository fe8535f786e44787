/*
 * Two flag enums of distinct power-of-two values, so several results or problems combine into one
 * value by bitwise OR.
 */
using System;

namespace Gandalf.ROS.Common
{
    [Flags]
    public enum RSRPreflightResult
    {
        None = 0x0,
        HearingHasChanged = 0x1,
        HearingAidsAreFaulty = 0x2,
        HearingAidsDoNotFit = 0x4
    }

    [Flags]
    public enum RsrProblemDefinition
    {
        None = 0,
        /// <summary>
        /// Example: TooLoud | Muffled gives 0x1 | 0x4 = 0x5.
        /// </summary>
        TooLoud = 0x1,
        TooSoft = 0x2,
        Muffled = 0x4,
        TooSharp = 0x8,
        Static = 0x10,
        Fluctuation = 0x20,
        Other = 0x40,
    }
}
