/*
 * Converts hearing aid gains between the device's integer range and an inverted 0..1 slider scale,
 * where MinValue maps to 1 and MaxValue maps to 0. For example, with a range of 0..10 a Bass of 3
 * gives a ratio of 0.3 and a view value of 0.7. SetValuesFromUI writes back through ToInt.
 */
using System;
using CyveZo.App.Model;

namespace Gandalf.ViewModels.FineTuning
{
	public static class GainInfoExtensions
    {
		public static float ToFloat(this GainInfo info, int value)
		{
			// The numerator is made float first, so the division is a float division and the
			// fraction is kept.
			float ratio = 1.0f * (value - info.MinValue) / (info.MaxValue - info.MinValue);
			return 1 - ratio;
		}

		public static int ToInt(this GainInfo info, float value)
		{
			// This is the inverse of ToFloat, rounding to the nearest integer. With a range of 0..10, 0.75
			// gives 2.5, which becomes 2 and not 3.
			return (int)Math.Round((1 - value) * (1.0f * info.MaxValue - info.MinValue)) + info.MinValue;
		}

		public static float GetBassViewValue(this GainInfo info)
		{
			return info.ToFloat(info.Bass);
		}

		public static float GetMiddleViewValue(this GainInfo info)
		{
			return info.ToFloat(info.Middle);
		}

		public static float GetTrebleViewValue(this GainInfo info)
		{
			return info.ToFloat(info.Treble);
		}

		public static void SetValuesFromUI(this GainInfo info, float bass, float middle, float treble)
		{
			// All three gains are overwritten at once, each converted through the same range.
			info.Bass = info.ToInt(bass);
			info.Middle = info.ToInt(middle);
			info.Treble = info.ToInt(treble);
		}
	}
}
