/*
 * Draws a button face that shows either a drawable resource tinted to the button's state or, when
 * no icon name is set, a sine-wave stroke whose height follows Amplitude. SetupBindings binds
 * Amplitude and AmplitudeIconName to the item view model and creates the stroke paint. Each bound
 * setter invalidates the view so OnDraw runs again with the new value.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.FineTuning;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
	public class TSGAmplitudeButton : TSGButton
	{
		#region Constructors

		public TSGAmplitudeButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
		public TSGAmplitudeButton(Context context) : base(context)
		{
		}
		public TSGAmplitudeButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
		public TSGAmplitudeButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}
		public TSGAmplitudeButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		#endregion

		protected override void SetupBindings()
		{
			base.SetupBindings();
			var set = this.CreateBindingSet<TSGAmplitudeButton, TSGAmplitudeButtonViewModel> ();
			set.Bind ().For (mn => mn.Amplitude).To (vm => vm.Amplitude);
			set.Bind ().For (mn => mn.AmplitudeIconName).To (vm => vm.AmplitudeIconName);
			set.Apply ();

			// DrawSin uses this paint, so SetupBindings has to run before the first sine draw.
			paint = new Paint ();
			paint.SetStyle (Paint.Style.Stroke);
			paint.StrokeWidth = Context.GetPxValue (2);
			paint.AntiAlias = true;
			}

		private float amplitude;
		private string amplitudeIconName;

		private Paint paint;

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// Disabled uses DisabledColor, enabled and selected uses the dark theme contrast
			// colour, and enabled but unselected uses NormalColor.
			var pathColor = Enabled ? (Selected ? SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor() : NormalColor) : DisabledColor;

			if (AmplitudeIconName != null) {
				DrawIcon(canvas, pathColor);
			} else {
				DrawSin(canvas, pathColor);
			}
		}

		void  DrawIcon(Canvas canvas,  Color pathColor)
		{
			Color customPathColor = pathColor;
			customPathColor.A = (byte)(Enabled ? 255 : 100);  // Ensure disabled state is applied

			var drawable = Context.GetDrawableByResourceName (AmplitudeIconName);
			// SrcAtop paints the colour only where the drawable already has pixels, so the icon
			// keeps its shape and takes the state colour.
			drawable.SetColorFilter (customPathColor, PorterDuff.Mode.SrcAtop);
			// The icon is stretched to fill the whole canvas.
			drawable.SetBounds (0, 0, canvas.Width, canvas.Height);
			drawable.Draw (canvas);
		}
		void  DrawSin(Canvas canvas,  Color pathColor)
		{
			var normalColor = NormalColor;
			paint.Color = pathColor;
			paint.Alpha = Enabled ? 255 : 100;

			// Calculate the actual width of the drawing area
			float drawingWidth = Width * 0.8f;
			// The wave uses the middle 80% of the view: a width of 100 gives drawingWidth 80 and
			// startX 10, so there is a 10-pixel margin on each side.
			float drawingHeight = Height * 0.8f;
			canvas.Save (); // Save the current state of the canvas
			float startX = (Width - drawingWidth) / 2;
			float startY = (Height - drawingHeight) / 2;
			canvas.Translate (startX, startY); // Translate to the start position

			float previousX = 0, previousY = 0;
			float steps = 30;

			for (float i = 0; i < steps; i++) {
				// At Amplitude 1 the wave peaks 45% of drawingHeight from the centre line;
				// positive sine values move down, because canvas y grows downward.
				float cy = (float)(drawingHeight * 0.9f * Amplitude * Math.Sin (2 * Math.PI * i / steps) / 2);
				// The first sample only sets the starting point, so 30 samples give 29 segments,
				// ending at 29/30 of the width.
				if (i > 0) {
					canvas.DrawLine (previousX, previousY, i * drawingWidth / steps, drawingHeight / 2 + cy, paint);
				}
				previousX = i * drawingWidth / steps;
				previousY = drawingHeight / 2 + cy;
			}

			canvas.Restore ();
		}


		public float Amplitude 
		{
			get { return amplitude; }
			set 
			{
				// The redraw is skipped when the value has not changed.
				if (Math.Abs (amplitude - value) > float.Epsilon) {
					amplitude = value;
					Invalidate ();
				}
			}
		}

		public string AmplitudeIconName 
		{
			get { return amplitudeIconName; }
			set {
				// Unlike Amplitude, this setter invalidates on every assignment, even when the
				// name is the same.
				amplitudeIconName = value;
				Invalidate ();
			}
		}
	}
}
