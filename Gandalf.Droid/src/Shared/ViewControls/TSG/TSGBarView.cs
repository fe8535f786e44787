/*
 * Animates a row of glowing vertical bars. Each bar's height is a blend of currentHeights and
 * destinationHeights, weighted by animationValue, and ObjectAnimator drives animationValue through
 * the exported Java-style accessors. When animationValue reaches 1 the two arrays swap, a new
 * destination is filled and another animator starts, so the motion chains on from one cycle to the
 * next. Heights are random, or follow natureAnimation's shape when it is set, and barHeightScale
 * scales all of them; barHeightScale is animated to 1 or 0.2 when Running changes. Each bar is
 * drawn as two cached blurred bitmaps plus a thin line, and the bitmaps are rebuilt on the next
 * draw after InvalidateBitmaps.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Com.Google.Android.Renderscript;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.FineTuning;
using Java.Interop;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
	public class TSGBarView : Android.Views.View 
	{
		#region Constructors

		public TSGBarView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Initialize ();
		}
		public TSGBarView(Context context) : base(context)
		{
			Initialize ();
		}
		public TSGBarView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}
		public TSGBarView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Initialize ();
		}
		public TSGBarView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Initialize ();
		}

		#endregion

		private Paint strokePaint;
		private Paint bitmapPaint;

		/// <summary>
		/// Blend fraction from 0 to 1 between currentHeights and destinationHeights.
		/// </summary>
		private float animationValue = 0;
		private bool running = true;
		private readonly Random generator = new Random();
		private float barHeightScale = 1;
		/// <summary>
		/// The glow bitmaps are drawn eight bars wide around each bar.
		/// </summary>
		private int sizeMultiplier = 8;
		private int blurRadius = 15;
		private Bitmap blurred;
		private Bitmap blurredHat;

		private float[] currentHeights;
		private float[] destinationHeights;

		/// <summary>
		/// With a nature animation each cycle lasts 10 ms; otherwise it lasts 1500 ms.
		/// </summary>
		int AnimationDuration {
			get {
				if (natureAnimation != null) {
					return 10;
				}
				return 1500;
			}
		}


		private ObjectAnimator current;

		private float[] lineSegments;

		private TSGNatureAnimation natureAnimation;

		void Initialize()
		{
			strokePaint = new Paint ();
			bitmapPaint = new Paint ();
			bitmapPaint.FilterBitmap = true;
		}

		private void Fill(float[] array)
		{
			if (array != null) {
				for (int i = 0; i < array.Length; i++) {
					if (natureAnimation != null) {
						// AnimatedValue 0 gives height 0.5 and AnimatedValue 1 gives 0; the random
						// branch yields heights in [0.3, 0.8).
						array [i] = 0.5f - 0.5f * natureAnimation.AnimatedValue (i / (float)array.Length);
					} else {
						array [i] = 0.3f + 0.5f * (float)generator.NextDouble ();
					}
				}
			}
		}

		protected override void  OnDraw (Canvas canvas)
		{
			base.OnDraw (canvas);

			if (Height > 0 && Width > 0) {
				var density = Context.Resources.DisplayMetrics.Density;
				var lineWidth = 8 * density;
				var gapWidth = 2 * density;
				var barWidth = lineWidth + gapWidth;
				var startShiftX = (Width % barWidth) / 2;
				// At density 2 each bar is 20 px. A width of 410 gives startShiftX (410 % 20) / 2
				// = 5 and linesCount ceil(20.5) = 21, so the last bar may run past the edge.
				var linesCount = (int)Math.Ceiling (Width / barWidth);
				linesCount = Math.Max (linesCount, 1);
				// Holds four floats per bar (x0, y0, x1, y1) and is reallocated only when the bar
				// count changes.
				if (lineSegments == null || lineSegments.Length != linesCount * 4) {
					lineSegments = new float[linesCount * 4];
				}

				natureAnimation?.PrepareAnimation (1);

				// When the bar count changes, both height arrays are refilled from scratch.
				if (currentHeights == null || currentHeights.Length != linesCount) {
					Fill (currentHeights = new float[linesCount]);
					Fill (destinationHeights = new float[linesCount]);
				}


				var array = lineSegments;
				int writeIndex = 0;
				float halfBarWidth = barWidth / 2;
				float curX = (startShiftX + halfBarWidth);
				for (int i = 0; i < linesCount; i++) {
					array [writeIndex++] = curX;
					array [writeIndex++] = Height;
					array [writeIndex++] = curX;
					// The top y is (1 - scale × blend) × Height. With Height 200, scale 1,
					// animationValue 0.25, destination 0.8 and current 0.4, the blend is 0.5 and
					// the top is 100.
					array [writeIndex++] = (1 - barHeightScale * (animationValue * destinationHeights [i] + (1 - animationValue) * currentHeights [i])) * Height;
					curX += barWidth;
				}

				strokePaint.StrokeWidth = gapWidth;
				// The blur bitmaps are built lazily here, sized from the current bar count.
				if (blurred == null) {
					InitBlurImages (linesCount);
				}




				var rect = new Rect (0, 0, 0, 0);
				for (int i = 0; i < linesCount; i++) {
					// Each glow rectangle is barWidth × 8 wide and centred on its bar. It runs
					// from the bar's top down to the bottom of the view, and the hat is stacked
					// above it at eight times its bitmap height.
					rect.Left = (int)(lineSegments[i * 4] - halfBarWidth * sizeMultiplier);
					rect.Top = (int)lineSegments [i * 4 + 3];
					rect.Right = (int)(lineSegments [i * 4] - halfBarWidth * sizeMultiplier + barWidth * sizeMultiplier);
					rect.Bottom = (int)lineSegments [i * 4 + 1];
					canvas.DrawBitmap(blurred, null, rect, bitmapPaint);
					rect.Bottom = rect.Top;
					rect.Top = rect.Top - blurredHat.Height * sizeMultiplier;
					canvas.DrawBitmap(blurredHat, null, rect, bitmapPaint);
				}
				strokePaint.Color = (Enabled ? SharedThemeManager.DarkTheme.Brand : SharedThemeManager.DarkTheme.DividerSubtle).ToDroidColor ();
				canvas.DrawLines (lineSegments, strokePaint);
				}
		}

		#region Properties

		/// <summary>
		/// The Export attribute gives Java these accessors, so ObjectAnimator can find
		/// "animationValue" and "barHeightScale" by name.
		/// </summary>
		[Export]
		public float getAnimationValue()
		{
			return animationValue;
		}

		[Export]
		public void setAnimationValue (float value)
		{
			animationValue = value;
			// The heights just reached become current and the old array is refilled as the new
			// destination. Because the new animator has a single target, it starts from the
			// getter's value, which is now 0.
			if (animationValue >= 1) {
				var tmpArray = currentHeights;
				currentHeights = destinationHeights;
				destinationHeights = tmpArray;
				animationValue = 0;
				Fill (destinationHeights);
				current = ObjectAnimator.OfFloat(this, "animationValue", 1);
				current?.SetDuration(AnimationDuration).Start();
			}

			// Queues a redraw and may be called from any thread.
			PostInvalidate();
		}

		[Export]
		public float getBarHeightScale()
		{
			return barHeightScale;
		}

		[Export]
		public void setBarHeightScale(float scale)
		{
			barHeightScale = scale;
			PostInvalidate();
		}

		public override bool Enabled 
		{
			get { return base.Enabled; }
			set 
			{
				if (base.Enabled != value) {
					base.Enabled = value;
					// Enabling keeps the existing scale; disabling shrinks the bars to 0.2. The
					// bitmaps are rebuilt because their colour depends on Enabled.
					setBarHeightScale(value ? barHeightScale : 0.2f);

					InvalidateBitmaps ();
				}
			}
		}

		public bool Running
		{
			get { return running; }
			set 
			{
				// The first assignment starts the chained animation even when the value is
				// unchanged.
				if (current == null) {
					current = ObjectAnimator.OfFloat(this, "animationValue", 1);
					current?.SetDuration(AnimationDuration).Start();
				}
				if (running != value) {
					running = value;
					if (Enabled) {
						// The scale is animated once the view has a width; before layout it is set
						// directly.
						if (Width > 0) {
							ObjectAnimator.OfFloat (this, "barHeightScale", 1)?.SetDuration (AnimationDuration).Start ();
						} else {
							setBarHeightScale (1);
						}
					} else {
						if (Width > 0) {
							ObjectAnimator.OfFloat (this, "barHeightScale", 0.2f)?.SetDuration (AnimationDuration).Start ();
						} else {
							setBarHeightScale (0.2f);
						}
					}

					InvalidateBitmaps ();
				}
			}
		}

		public TSGNatureAnimation NatureAnimation 
		{
			get {
				return natureAnimation;
			}
			set {
				natureAnimation = value;
			}
		}

		#endregion

		public Bitmap Blur(Bitmap inputBitmap)
		{
			int radius = Math.Clamp(blurRadius, 1, 25); // The toolkit supports radius 1-25
			return Toolkit.Instance.Blur(inputBitmap, radius);
		}

		private void InvalidateBitmaps()
		{
			// Frees the pixel memory; the null fields make OnDraw rebuild both bitmaps.
			blurred?.Recycle();
			blurredHat?.Recycle();
			blurred = null;
			blurredHat = null;
		}

		void InitBlurImages(int lines)
		{
			// Integer division: Width 410 with 21 bars gives size2 19 and shift 9. The canvas is
			// 19×38 and gets a 2-px-wide rectangle from y 16 (9 + 15 / 2) down to the bottom; the
			// top half becomes the hat and the bottom half the body.
			int size2 = ((Width / lines));
			int shift = size2 / 2;
			strokePaint.Color = (Enabled ? SharedThemeManager.DarkTheme.BrandAlternate : SharedThemeManager.DarkTheme.DividerSubtle).ToDroidColor ();
			var blur = Blur(Bitmap.CreateBitmap(size2, size2 * 2, Bitmap.Config.Argb8888));
			new Canvas(blur).DrawRect(shift - 1, shift + blurRadius / 2, shift + 1, size2 * 2, strokePaint);
			blur = Blur(blur);
			blurredHat = Bitmap.CreateBitmap (blur, 0, 0, size2, size2);
			blurred = Bitmap.CreateBitmap (blur, 0, blur.Height / 2, size2, size2);
		}
	}
}
