/*
 * Draws one dot of the noise animation at a fixed position, cycling through a repeating lifetime
 * phase taken from the shared Time plus the dot's own offset. In normal mode, dots whose alive
 * value is below the model's AlivePoint are faint background circles; the others get a pulsing
 * core with expanding echo rings. Auto mode runs a longer cycle of fade-in, ring bursts and
 * shrink. Every dot shares the two static Paint objects.
 */
using System;
using Android.Graphics;
using Gandalf.Droid.Extensions;
using Gandalf.Views.SoundEnhancer;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
	class SENoiseDot
	{
		static Paint paint;
		static Paint background;

		static SENoiseDot()
		{
			paint = new Paint();
			background = new Paint();

			paint.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor(1);
			paint.AntiAlias = false;

			background.SetStyle(Paint.Style.Fill);
			background.Color = SharedThemeManager.DarkTheme.Background3.ToDroidColor(1);
			background.Alpha = (int)(255 * 0.2);
			background.AntiAlias = false;
		}

		float x;
		float y;
		long timeOffset;
		float radius;
		float alive;

		NoiseDotModel model;

		float LifeTime
		{
			get
			{
				// Gives the phase in [0,1) within a model.Time-long cycle. With model.Time 2000,
				// offset 500 and Time 4100: (4600 % 2000) / 2000 = 0.3.
				return (((timeOffset + Time) % (long)model.Time)) / model.Time;
			}
		}

		float AutoLifeTime
		{
			get
			{
				// The same phase over a cycle twice as long, with a doubled offset. The values
				// above give (5100 % 4000) / 4000 = 0.275.
				return (((timeOffset * 2 + Time) % ((long)model.Time * 2))) / (model.Time * 2);
			}
		}

		internal long Time { get; set; }

		public SENoiseDot(NoiseDotModel model, float x, float y, long timeOffset, float alive, float radius)
		{
			this.model = model;
			this.x = x;
			this.y = y;
			this.timeOffset = timeOffset;
			this.alive = alive;
			this.radius = radius;
		}

		internal void Draw(Canvas g, bool deadOnes, bool inAuto)
		{
			// Resets the shared paint because DrawAutoMode overwrites its ARGB and earlier draws
			// change its alpha.
			paint.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor();

			paint.AntiAlias = false;

			if (inAuto)
				DrawAutoMode(g, deadOnes);
			else
				DrawNormal(g, deadOnes);
		}

		internal void DrawAutoMode(Canvas g, bool deadOnes)
		{
			// Restore in finally undoes the translation to the dot centre, even on the early
			// returns.
			g.Save();

			try
			{
				g.Translate(x, y);

				var lifeTime = AutoLifeTime;
				// Kept because the ring loop below shifts lifeTime for its second ring.
				var tmpLifeTime = lifeTime;
				var dotRadius = radius;

				if (deadOnes)
				{
					return;
				}

				PelnoDor color;

				// Phases by lifetime: below 0.2 a dim background dot; up to 0.3 a blend into the
				// brand colour with alpha rising from 0.2 to 0.8. Up to 0.5 a brand fill with an
				// outline fading in; up to 0.8 expanding rings; from 0.75 a shrink and fade.
				if (lifeTime < 0.2)
				{
					paint.SetARGB((int)(255 * 0.2), SharedThemeManager.DarkTheme.Background3.Red, SharedThemeManager.DarkTheme.Background3.Green, SharedThemeManager.DarkTheme.Background3.Blue);
					paint.SetStyle(Paint.Style.Fill);
					g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
				}
				else if (lifeTime < 0.3)
				{
					var smoothedTime = (lifeTime - 0.2f) / (0.1f);
					color = SharedThemeManager.DarkTheme.Background3.Mix(SharedThemeManager.DarkTheme.Brand, smoothedTime);
					var dotColor = color.WithAlpha(0.2f + 0.6f * smoothedTime);
					paint.SetARGB((int)dotColor.Alpha, (int)dotColor.Red, (int)dotColor.Green, (int)dotColor.Blue);
					paint.SetStyle(Paint.Style.Fill);
					g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
				}
				else if (lifeTime < 0.5)
				{
					var smoothedTime = (lifeTime - 0.3f) / (0.2f);

					color = SharedThemeManager.DarkTheme.Brand;
					var dotColor = color.WithAlpha(0.8f);
					paint.SetARGB((int)dotColor.Alpha, (int)dotColor.Red, (int)dotColor.Green, (int)dotColor.Blue);
					paint.SetStyle(Paint.Style.Fill);
					g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
					paint.SetARGB((int)(255 * smoothedTime), (int)dotColor.Red, (int)dotColor.Green, (int)dotColor.Blue);
					paint.SetStyle(Paint.Style.Stroke);
					paint.StrokeWidth = model.Factor;
					g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
				}
				else if (lifeTime < 0.8)
				{
					if (lifeTime < 0.75)
					{
						color = SharedThemeManager.DarkTheme.Brand;
						var dotColor = color.WithAlpha(0.8f);
						paint.SetARGB((int)dotColor.Alpha, (int)dotColor.Red, (int)dotColor.Green, (int)dotColor.Blue);
						paint.SetStyle(Paint.Style.Fill);
						g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
					}

					// Draws two rings, the second 0.05 behind, each adding to the dotRadius left
					// by the first. At lifeTime 0.65 the first ring gets (0.15/0.3)² = 0.25, then
					// 0.8·sin(0.25π) ≈ 0.57 of the extra radius.
					for (var i = 0; i < 2; i++)
					{
						if (i == 1)
							lifeTime -= 0.05f;

						if (lifeTime < 0)
							break;

						var smoothedTime = (lifeTime - 0.5F) / (i == 0 ? 0.3F : 0.25F);

						smoothedTime *= smoothedTime;

						if (smoothedTime > 1)
							break;

						smoothedTime = (float)(0.8 * Math.Sin(smoothedTime * Math.PI));

						var addOnRadius = (model.EndRadius - model.Radius) * 0.2f * radius / (2 * model.Radius);
						dotRadius += addOnRadius * smoothedTime;

						color = SharedThemeManager.DarkTheme.Brand;
						var dotColor = color.WithAlpha(1 - smoothedTime);
						paint.SetARGB((int)dotColor.Alpha, (int)dotColor.Red, (int)dotColor.Green, (int)dotColor.Blue);
						paint.SetStyle(Paint.Style.Stroke);
						paint.StrokeWidth = model.Factor;
						g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
					}
				}

				// Shrinks to half size midway through 0.75–1, where sin² peaks at to = 0.5, while
				// fading from the brand colour toward the background.
				if (tmpLifeTime >= 0.75)
				{
					dotRadius = radius;
					var to = (tmpLifeTime - 0.75F) / (0.25F);
					var size = (float)Math.Sin(to * Math.PI);
					size *= size;
					dotRadius *= 1.0F - 0.5F * size;

					color = SharedThemeManager.DarkTheme.Brand;
					color = color.Mix(SharedThemeManager.DarkTheme.Background3, to);
					var dotColor = color.WithAlpha(0.8f - 0.6f * to);

					paint.SetARGB((int)dotColor.Alpha, (int)dotColor.Red, (int)dotColor.Green, (int)dotColor.Blue);
					paint.SetStyle(Paint.Style.Fill);
					paint.StrokeWidth = model.Factor;
					g.DrawOval(-dotRadius, -dotRadius, dotRadius, dotRadius, paint);
				}
			}
			finally
			{
				g.Restore();
			}
		}

		internal void DrawNormal(Canvas g, bool deadOnes)
		{
			g.Save();

			try
			{
				g.Translate(x, y);

				// Dots at or above AlivePoint draw only in the second pass, the rest only in the
				// first.
				if (alive >= model.AlivePoint)
				{
					if (!deadOnes)
					{
						return;
					}

					var lifeTime = LifeTime;
					var lifeTimePos = 0;

					// Splits the cycle into fade-in (0–0.25), echo (0.25–0.9) and tail (0.9–1),
					// each rescaled to 0..1. For example, 0.575 becomes phase 1 at 0.5.
					if (lifeTime < 0.25)
					{
						lifeTimePos = 0;
						lifeTime /= 0.25F;
					}
					else if (lifeTime < 0.9)
					{
						lifeTimePos = 1;
						lifeTime = (lifeTime - 0.25F) / (0.90F - 0.25F);
					}
					else
					{
						lifeTimePos = 2;
						lifeTime = (lifeTime - 0.90F) / (1 - 0.90F);
					}

					// The excess of alive over AlivePoint sets the size. With Damp, an excess of
					// 0.1 gives 0.5; otherwise any positive excess gives 1, and no excess draws
					// nothing.
					var valueFactor = Math.Max(0f, alive - model.AlivePoint);

					if (valueFactor > 0 && valueFactor < 0.2 && model.Damp)
					{
						valueFactor /= 0.2f;
					}
					else if (valueFactor > 0)
					{
						valueFactor = 1;
					}

					if (valueFactor == 0)
						return;

					if (lifeTimePos == 0)
					{
						paint.Alpha = (int)(255 * ((lifeTime)) * 0.4f);
						paint.SetStyle(Paint.Style.Stroke);
						var radius = Math.Max(0, this.radius * valueFactor);

						g.DrawOval(-radius, -radius, radius, radius, paint);
					}
					else if (lifeTimePos == 1)
					{
						// Rings are staggered by s. With Echo 3, s is 0.2, and at progress 0.5 the
						// rings sit at 0.5, 0.375 and about 0.17. Each ring grows toward
						// EndRadius·valueFactor·Factor as its alpha falls with (1 − v)².
						var s = 0.6f / model.Echo;

						for (var i = 0; i < model.Echo; i++)
						{
							var v = (lifeTime - s * i) / (1 - s * i);

							if (v >= 0)
							{
								float tmpAlpha = 1 - v;
								tmpAlpha *= tmpAlpha;

								var radius = (1 - v) * this.radius + v * model.EndRadius * valueFactor * model.Factor;
								var tmpFactor = 1;

								paint.SetStyle(Paint.Style.Stroke);
								paint.Alpha = (int)(255 * (tmpAlpha * 0.8f * tmpFactor));
								paint.StrokeWidth = tmpFactor * model.Factor;

								radius = Math.Max(0, radius);

								g.DrawOval(-radius, -radius, radius, radius, paint);
							}
						}
					}

					// deltaRadius is non-zero only during fade-in, where the core grows from
					// radius − 0.2·model.Radius back to the full radius.
					var deltaRadius = lifeTimePos == 0 ? 0.2 * model.Radius * (1.0F - lifeTime) : 0;
					var tmpRadius = radius - deltaRadius;

					if (lifeTimePos == 0)
						tmpRadius += 0;
					else if (lifeTimePos == 2)
						tmpRadius += deltaRadius * (1.0f - lifeTime);
					else
						tmpRadius += deltaRadius * Math.Min(3.0f * lifeTime, 1.0f);

					var tmpRadius2 = (float)Math.Max(0, tmpRadius * valueFactor);

					paint.Alpha = (int)(255 * ((0.6F + (lifeTimePos == 0 ? 0.2F * lifeTime : 0))));
					paint.SetStyle(Paint.Style.Fill);

					g.DrawOval(-tmpRadius2, -tmpRadius2, tmpRadius2, tmpRadius2, paint);
				}
				else
				{
					if (deadOnes)
					{
						return;
					}

					g.DrawOval(-radius, -radius, radius, radius, background);
				}
			}
			finally
			{
				g.Restore();
			}
		}
	}
}
