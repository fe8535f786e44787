/*
 * A base view for looping animations whose data model is read from a JSON resource and
 * deserialized as T. Each constructor starts the view fully transparent and loads the model. While
 * Animating is true or the view is still partly visible, OnDraw stamps Time in milliseconds, lets
 * the subclass draw a frame and then draws a vignette mask. It then posts another invalidate, so
 * drawing repeats every frame. The mask is a cached copy of a marked ancestor's background with
 * its centre cut away, so the animation fades into that background towards its edges.
 */
using System;
using System.IO;
using System.Reflection;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Views.SoundEnhancer;
using Newtonsoft.Json;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    public abstract class SEAnimation<T>: View where T:ISEModel
    {
        /// <summary>
        /// This is read from the base constructors, before the subclass constructor body runs. An
        /// override must not depend on fields the subclass sets there.
        /// </summary>
        internal abstract string ModelJsonResourceName { get; }

        private bool animating;
        /// <summary>
        /// These are static fields of a generic class, so instances of the same
        /// SEAnimation&lt;T&gt; share one mask bitmap and paint. The bitmap is rebuilt whenever a
        /// view of a different size draws.
        /// </summary>
        static Bitmap cached;
        static Paint o;

        public SEAnimation(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public SEAnimation(Context context) : base(context)
        {
            Initialize();
        }

        public SEAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SEAnimation(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SEAnimation(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        void Initialize()
        {
            // Starting at alpha 0 keeps OnDraw idle until Animating is set to true.
            this.Alpha = 0;

            LoadModel(ModelJsonResourceName);
        }

        internal void LoadModel(string resourceName)
        {
            // The resource is looked up in the assembly that defines ISEModel. A missing resource
            // raises an exception that names it.
            Stream stream = typeof(ISEModel).Assembly.GetManifestResourceStream(resourceName);

            if (stream != null)
            {
                var reader = new StreamReader(stream);
                this.Model = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                reader.Close();
                stream.Close();
            }
            else
                throw new Exception($"Could not load {resourceName} from the Assembly");
        }


        protected override void OnDraw(Canvas canvas)
        {
            // Drawing continues through the fade-out because Alpha stays above 0 until the 300 ms
            // animation started by Animating finishes.
            if (this.Animating || this.Alpha > 0)
            {
                base.OnDraw(canvas);
                // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds for the
                // subclass to time its frames.
                this.Time = DateTime.Now.Ticks / 10000;

                DrawAnimation(canvas);
                DrawMaskImage(canvas);

                // Requesting the next frame from inside OnDraw keeps the animation running. The
                // loop stops once the condition above becomes false.
                this.PostInvalidate();
            }
        }

		internal abstract void DrawAnimation(Canvas canvas);

		void DrawMaskImage(Canvas canvas)
        {
            // The mask is rebuilt when none exists or its size no longer matches this view. The
            // old bitmap is recycled first. The shared paint is created only when there was no
            // bitmap yet.
            if (cached == null || cached.Width != this.Width || cached.Height != this.Height)
            {
                if (cached != null)
                {
                    cached.Recycle();
                    cached = null;
                }
                else
                {
                    o = new Paint();
                    o.FilterBitmap = false;
                }

                ViewGroup p = Parent as ViewGroup;
                // Walks up the view tree to the ancestor whose id is mainContainer. If there is
                // none, no mask is built and nothing is drawn over the animation.
                while (p != null && p != null && p.Id != Resource.Id.mainContainer)
                    p = p.Parent as ViewGroup;

                if (p != null)
                {
                    var bg = p.Background;

                    cached = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
                    Canvas c = new Canvas(cached);

                    var location = new int[2];
                    var mlocation = new int[2];
                    p.GetLocationInWindow(mlocation);
                    this.GetLocationInWindow(location);

                    // Shifts the ancestor's background by the vertical distance between the two
                    // views in the window, so the slice behind this view lands in the bitmap. For
                    // example, with the container at y 100 and this view at y 300, the background
                    // is drawn 200 px higher. Only the vertical offset is applied.
                    c.Translate(0, -location[1] + mlocation[1]);

                    bg.Draw(c);

                    c.Translate(0, location[1] - mlocation[1]);

                    Paint paint = new Paint();

                    // DstOut erases the bitmap where the gradient is opaque. It is fully removed
                    // within the inner 30% of the radius, fades out towards the edge and is left
                    // intact beyond the radius and in the corners.
                    paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.DstOut));

                    paint.SetShader(new RadialGradient(Width / 2, Height / 2, Java.Lang.Math.Min(Width, Height) / 2, new int[] { Color.Black, Color.Black, new Color(0,0,0,0) }, new float[] { 0, 0.3f, 1 }, Shader.TileMode.Clamp));

                    c.DrawOval(0, 0, Width, Height, paint);
                }
            }

            if (cached != null)
                canvas.DrawBitmap(cached, 0, 0, o);
        }

        public bool Animating
        {
            get { return animating; }
            set
            {
                if (animating != value)
                {
                    this.animating = value;
                    // Each real change fades the view to 1 or 0 over 300 ms. Starting also
                    // invalidates, because an idle view has stopped scheduling frames.
                    this.Animate().Alpha(value ? 1 : 0).SetDuration(300).Start();
                    if (animating)
                        Invalidate();
                }
            }
        }

        internal T Model { get; private set; }
        public long Time { get; private set; }
    }
}
