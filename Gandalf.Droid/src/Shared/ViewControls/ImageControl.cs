/*
 * Shows a bindable icon that binds its image, tint, indeterminate state and test identifier to an
 * IconViewModel, and can cut a rounded rectangle out of the drawn image. The binding set is built
 * through DelayBind once a data context arrives, and the bindings are cleared when the view is
 * disposed. ClipTopRect and ClipLeftRect hold fractions that OnDraw turns into a clip path, and
 * changing either one invalidates the view so the cut is redrawn. IsIndeterminate starts or stops
 * the current drawable when it is an AnimationDrawable.
 */
namespace Gandalf.Droid.Shared.ViewControls
{
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Runtime;
    using Android.Util;
    using Gandalf.Droid.Cross.Bindings;
    using Gandalf.Droid.Cross.Converters;
    using Gandalf.ViewModels.Common;
    using MvvmCross.Binding.Attributes;
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Binding.Views;
    using MvvmCross.Platforms.Android.Views;
    using System;
    using Application = Android.App.Application;
    using View = Android.Views.View;

    [Register("gandalf/droid/shared/viewcontrols/ImageControl")]
    public class ImageControl : Android.Widget.ImageView, IMvxBindingContextOwner
    {
        /// <summary>
        /// Fractions set through ClipLeftRect and ClipTopRect; OnDraw clips only when both are
        /// above zero, so setting either one to 0 turns the cut-out off.
        /// </summary>
        private float clipLeftRect;
        private float clipTopRect;
        private bool isIndeterminate;
        /// <summary>
        /// The last drawable that UpdateIsIndeterminate found to be an AnimationDrawable; it is
        /// null when the current drawable is some other type.
        /// </summary>
        private AnimationDrawable loadingAnimation;

        public ImageControl(Context context)
            : base(context)
        {
            this.Init(context);
        }

        public ImageControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Init(context);
        }

        public ImageControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            this.Init(context);
        }

        /// <summary>
        /// Every constructor ends here. The binding context uses an inflater built on this view's
        /// own context, and DelayBind defers the bindings until a data context exists, skipping
        /// them if it is still null at that point.
        /// </summary>
        private void Init(Context context)
        {
            this.BindingContext = new MvxAndroidBindingContext(this.Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));
            this.DelayBind(() =>
            {
                if (this.DataContext == null)
                {
                    return;
                }

                var set = this.CreateBindingSet<ImageControl, IconViewModel>();

                set.Bind(this).For("ImageSrc").To(vm => vm.IconName).WithConversion<DroidAnimateUnselectedValueConverter>();
                set.Bind(this).For("Tint").To(vm => vm.CurrentColor);
                set.Bind(this).For(view => view.IsIndeterminate).To(vm => vm.IsIndeterminate);
                set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.UITestID);

                set.Apply();
            });
        }

        /// <summary>
        /// The path is the full view rectangle drawn clockwise plus a rounded rectangle drawn
        /// counter-clockwise. With the path's default winding fill, the opposite directions leave
        /// the inner rectangle out of the clip, so the image is not painted there. Save and Restore
        /// keep the clip from applying to anything drawn later on the same canvas.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (this.clipTopRect > 0 && this.clipLeftRect > 0)
            {
                canvas.Save();

                Path circleBorderPath = new Path();
                circleBorderPath.AddRect(0, 0, this.Width, this.Height, Path.Direction.Cw);

                // Draws the rounded bottom-right corner with the 'ClipLeftRect' and 'ClipTopRect'.
                float radius = Math.Min((this.clipLeftRect * this.Width), ((1 - this.ClipTopRect) * this.Width)) / 2;
                // Example: with Width 100, ClipLeftRect 0.54 and ClipTopRect 0.54, the cut runs
                // from x 54 to 100 and from y 0 to 46, with radius min(54, 46) / 2 = 23.
                circleBorderPath.AddRoundRect(this.clipLeftRect * this.Width, 0, this.Width, ((1 - this.ClipTopRect) * this.Width), radius, radius, Path.Direction.Ccw);

                canvas.ClipPath(circleBorderPath);

                //Draw the image that needs to be clipped
                base.OnDraw(canvas);

                canvas.Restore();
            }
            else
            {
                base.OnDraw(canvas);
            }
        }

        /// <summary>
        /// Invalidates after each drawable state change, so OnDraw runs again and applies the clip
        /// over the updated image.
        /// </summary>
        protected override void DrawableStateChanged()
        {
            base.DrawableStateChanged();
            this.Invalidate();
        }

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bindings are cleared only on an explicit dispose, before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads and writes go straight to the binding context, so setting the context here is what
        /// lets the DelayBind callback from Init run.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get { return this.BindingContext.DataContext; }
            set { this.BindingContext.DataContext = value; }
        }

        public bool IsIndeterminate
        {
            get
            {
                return this.isIndeterminate;
            }

            set
            {
                this.UpdateIsIndeterminate(value);
            }
        }

        private void UpdateIsIndeterminate(bool value)
        {
            this.isIndeterminate = value;
            // The drawable is read again on every set, because a new ImageSrc can replace it.
            // Setting false stops an animation that is already running.
            this.loadingAnimation = this.Drawable as AnimationDrawable;
            if (value)
            {
                if (this.loadingAnimation != null)
                {
                    this.loadingAnimation.Start();
                }
            }
            else if (this.loadingAnimation != null)
            {
                this.loadingAnimation.Stop();
            }
        }

        // Returns values from 0-1
        public float ClipTopRect
        {
            get { return this.clipTopRect; }
            set
            {
                // Invalidates only on a real change, so binding the same value again does not
                // force a redraw.
                if (this.clipTopRect != value)
                {
                    this.clipTopRect = value;
                    this.Invalidate();
                }
            }
        }

        // Returns values from 0-1
        public float ClipLeftRect
        {
            get { return this.clipLeftRect; }
            set
            {
                if (this.clipLeftRect != value)
                {
                    this.clipLeftRect = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Direct cast: it returns null when no data context is set and throws InvalidCastException
        /// when the context is some other type.
        /// </summary>
        public IconViewModel ViewModel => (IconViewModel)this.DataContext;
    }
}
