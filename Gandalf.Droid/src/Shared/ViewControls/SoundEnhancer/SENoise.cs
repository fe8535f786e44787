/*
 * Draws the noise animation as a grid of jittered dots that is built on the first draw. Each frame
 * passes the animation's Time to every dot and draws all dots in two passes. It uses auto mode
 * when the value lies near the last position and the model has an automatic setting.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Views.SoundEnhancer;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
	public class SENoise : SEAnimation<NoiseModel>
	{
		public SENoise(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public SENoise(Context context) : base(context)
		{
		}

		public SENoise(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public SENoise(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public SENoise(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		internal override string ModelJsonResourceName
		{
			get { return "Gandalf.Resources.noise.json"; }
		}

		internal override void DrawAnimation(Canvas canvas)
		{
			CreateDotsIfNeeded();

			var value = Model.Value;
			// Auto mode begins halfway between the last two positions. With ValueCount 5
			// (positions 0, 0.25 … 1) the threshold is 1 − 1/8 = 0.875.
			var inAuto = Model.HasAutomatic && Model.Value > 1 - 1f / (2 * (Model.ValueCount - 1));

			foreach (var d in dots)
			{
				d.Time = Time;
				d.Draw(canvas, false, inAuto);
			}

			// The second pass draws dots at or above AlivePoint on top of the first pass's
			// background dots; in auto mode it draws nothing.
			foreach (var d in dots)
			{
				d.Draw(canvas, true, inAuto);
			}

			Model.Value = value;
		}

		List<SENoiseDot> dots;

		void CreateDotsIfNeeded()
		{
			if (dots == null)
			{
				dots = new List<SENoiseDot>();

				JSRandom.ResetRandom();
				var width = (float)Width;
				var height = (float)Height;
				// Model units assume a view 340 wide, so a 680 px view gives factor 2. The factor
				// scales grid positions and, through DotModel.Factor, the radii. The dots are
				// built once, so later size changes keep this layout.
				var factor = width / 340;
				Model.DotModel.Factor = factor;

				for (var j = 0; j < height / (factor * Model.SpacingVertical); j++)
				{
					for (var i = 0; i < width / (factor * Model.SpacingHorizontal); i++)
					{
						var x = i * Model.SpacingHorizontal + JSRandom.NextRandom() * Model.RandomHorizontal - Model.RandomHorizontal / 2;
						var y = j * Model.SpacingVertical + JSRandom.NextRandom() * Model.RandomVertical - Model.RandomVertical / 2;
						var tx = x * factor;
						var ty = y * factor;
						var radius = Model.DotModel.Factor * (Model.DotModel.Radius + Model.DotModel.RadiusRandom * JSRandom.NextRandom());
						var time = Model.DotModel.Time * JSRandom.NextRandom();
						var alive = 1.2f * JSRandom.NextRandom();

						var dot = new SENoiseDot(Model.DotModel, tx, ty, (long)time, alive, radius);

						dots.Add(dot);
					}
				}
			}
		}
	}
}
