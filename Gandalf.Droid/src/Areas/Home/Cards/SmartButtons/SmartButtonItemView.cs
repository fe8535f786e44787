/*
 * Provides one selectable button that binds itself through MvvmCross to a SmartButtonViewModel.
 * The Context constructors create a private binding context and call Bind. Bind runs its work once
 * and sets up the shadow sizes, the text style and the bindings. Setting DataContext first copies
 * the title colour and then hands the model to the binding context. The first layout with a real
 * size builds the state-list background from PlacementEnum and SelectedColor as they are at that
 * moment. Dispose clears the bindings and then releases the drawables and graphics objects.
 */
using System;
using System.Linq.Expressions;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Home;
using Java.Lang;
using MvvmCross.Base;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using CyvezoCommon.Constants;
using Object = Java.Lang.Object;
using MvvmCross.Platforms.Android.Binding.Views;


namespace Gandalf.Droid.Areas.Home.Cards.SmartButtons
{
    /// <summary>
    /// Selectable program button whose background is a state list built once from the first
    /// non-empty layout; selected states draw SelectedColor under a drop-shadow path.
    /// </summary>
    public class SmartButtonItemView : TextView, IMvxBindingContextOwner
    {
		/// <summary>
		/// Holds only the most recently built bitmap. Each bitmap built is also held by the
		/// BitmapDrawable made from it.
		/// </summary>
		private Bitmap _shadowBitmap;
        private int _defaultHeight;
        private  int _left;
        private int _rightOffset;

		private DropShadowDrawable _dropShadowDrawable;
		private readonly Paint _dropShadowPaint = new Paint();
		/// <summary>
		/// Shared by both GetDrawShadow calls in OnLayout and never reset there, so the second call
		/// adds the same rectangles to it again.
		/// </summary>
		private readonly Path _path = new Path();
		private readonly Canvas _shadowCanvas = new Canvas();
		private readonly RectF _topRect = new RectF();
		private readonly RectF _rightRect = new RectF();
		private readonly RectF _leftRect = new RectF();
		/// <summary>
		/// Set once the background has been built, so later layouts keep the first background.
		/// </summary>
		private bool  _hasDrawn;
        private bool _isBound;
        private BitmapDrawable _selectedPressedBitmap;
        private BitmapDrawable _selectedBitmap;
        private ColorDrawable _pressedBitmap;
        private ColorDrawable _defaultBitmap;
        private StateListDrawable _stateList;
		private Color _textColor;
		private PelnoDor _isSelected;

		/// <summary>
		/// Chooses which edges of the button receive an inner shadow. Left draws top and right,
		/// Right draws left and top, and Center draws all three.
		/// </summary>
		public enum Placement
        {
            Left,
            Center,
            Right
        }

        public Placement PlacementEnum { get; set; } = Placement.Center;

        /// <summary>
        /// This constructor does not call Initialize, so BindingContext, the drop-shadow setup and
        /// the bindings stay unset for instances created this way.
        /// </summary>
        public SmartButtonItemView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SmartButtonItemView(Context context) : base(context)
        {
            Initialize();
        }

        public SmartButtonItemView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SmartButtonItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            Clickable = true;
            _dropShadowDrawable = new DropShadowDrawable(_path, _dropShadowPaint);

            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            Bind();
        }

        /// <summary>
        /// Inflated instances call Bind again here: immediately if a DataContext is already set,
        /// otherwise once one arrives; Bind creates the bindings only once.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            if(DataContext != null)
            {
                Bind();
                return;
            }
            this.DelayBind(Bind);
        }

        private void Bind()
        {
            // _isBound is set before any work is done. For views built with a Context, Initialize
            // has already bound them, so the later call from OnFinishInflate returns here.
            if(_isBound)
            {
                return;
            }
            _isBound = true;
            SetupDropShadow();
			this.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.SmartButtonActiveCenter);
            var set = this.CreateBindingSet<SmartButtonItemView, SmartButtonViewModel>();
            set.Bind(this).For(t => t.Selected).To(vm => vm.Selected);
            set.Bind(this).For(t => t.SelectedColor).To(vm => vm.SelectedColor);
            set.Bind(this).For(t => t.Text).To(vm => vm.Title);
            set.Bind(this).For(t => t.AnimatedTextColor).To(vm => vm.TitleColor);
            // "Click" is bound by name, and the view model's OnSelect runs on each click.
            set.Bind(this).For("Click").To(vm => vm.OnSelect);
            set.Bind(this).For(t => t.Enabled).To(vm => vm.Enabled);
            set.Bind(this).For(t => t.NudgeTag).To(m => m.NudgeTag);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.UITestID);
            set.Apply();
        }

        public Color AnimatedTextColor
        {
            get
            {
                return _textColor;
                
            }
            set
            {
                // Equal colours start no animation. _textColor changes at once, so the getter
                // returns the target colour while the 650 ms animation of TextView's textColor is
                // still running.
                if (_textColor != value)
                {
                    ObjectAnimator.OfArgb(this, "textColor", _textColor.ToArgb(), value.ToArgb()).SetDuration(650).Start();
                    _textColor = value;
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // The colours and placement captured here are baked into the bitmaps. A later
            // SelectedColor or PlacementEnum change does not rebuild them.
            if(!changed || _hasDrawn)
            {
                return;
            }

            if(Width <= 0 || Height <= 0)
            {
                return;
            }
            _hasDrawn = true;

            // Pressed while selected uses the selected colour at half alpha, e.g. an opaque colour
            // becomes alpha 0.5.
            _selectedPressedBitmap = new BitmapDrawable(Context.Resources, GetDrawShadow(Width, Height, this.SelectedColor.WithAlpha(0.5f).ToDroidColor()));
            _selectedBitmap = new BitmapDrawable(Context.Resources, GetDrawShadow(Width, Height, SelectedColor.ToDroidColor()));
            _pressedBitmap = new ColorDrawable(this.SelectedColor.WithAlpha(0.5f).ToDroidColor());
            _defaultBitmap = new ColorDrawable(Android.Graphics.Color.Transparent);
            
            // StateListDrawable picks the first matching entry, so the selected-but-disabled entry
            // must come before the other selected entries, and the empty catch-all must stay last.
            _stateList = new StateListDrawable();
            _stateList.AddState(new[] { Android.Resource.Attribute.StateSelected, -Android.Resource.Attribute.StateEnabled }, _defaultBitmap);
            _stateList.AddState(new[] { Android.Resource.Attribute.StateSelected, Android.Resource.Attribute.StatePressed }, _selectedPressedBitmap);
            _stateList.AddState(new[] { Android.Resource.Attribute.StateSelected }, _selectedBitmap);
            // When pressed but not selected, the button shows a flat half-alpha fill with no
            // shadow.
            _stateList.AddState(new[] { Android.Resource.Attribute.StatePressed }, _pressedBitmap);
            _stateList.AddState(new int[] { }, _defaultBitmap);

            Background = _stateList;
        }

        private void SetupDropShadow()
        {
            // Converts dips to pixels. On a screen with 2 px per dip, the shadow is 8 px down with
            // a 10 px blur.
            var shadowOffsetY = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Context.Resources.DisplayMetrics);
            var shadowRadius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);
            // The shadow is black at alpha 70 out of 255.
            _dropShadowPaint.SetShadowLayer(shadowRadius, 0, shadowOffsetY, new Android.Graphics.Color(0, 0, 0, 70));
            _dropShadowPaint.AntiAlias = true;

            // These three values are the margins by which the shadow rectangles reach past the
            // bitmap's edges. At 2 px per dip they are 40, 20 and 44 px.
            _defaultHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Context.Resources.DisplayMetrics);
            _left = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);
            _rightOffset = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 22, Context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// The rectangles lie just outside the bitmap, so their fill is clipped and only their
        /// blurred, downward-offset shadow falls inside as an inner shadow. For example, with width
        /// 300 and height 100 at 2 px per dip, the top rect spans (-20,-40) to (344,0) and the
        /// right rect spans x 300 to 320.
        /// </summary>
        private Bitmap GetDrawShadow(int width, int height, Android.Graphics.Color backgroundColor)
        {
            _topRect.Left = -_left;
            _topRect.Top = -_defaultHeight;
            // Right and bottom edges are measured from the bitmap's width and height.
            _topRect.Right = width + _rightOffset;
            _topRect.Bottom = 0;

            _rightRect.Left = width;
            _rightRect.Top = -_defaultHeight;
            _rightRect.Right = width + _left;
            _rightRect.Bottom = height + _rightOffset;

            _leftRect.Left = -_left;
            _leftRect.Top = -_defaultHeight;
            _leftRect.Right = 0;
            _leftRect.Bottom = height + _rightOffset;

            if(PlacementEnum == Placement.Right)
            {
                _path.AddRect(_leftRect, Path.Direction.Cw);
                _path.AddRect(_topRect, Path.Direction.Cw);
            }
            else if (PlacementEnum == Placement.Center)
            {
                _path.AddRect(_leftRect, Path.Direction.Cw);
                _path.AddRect(_topRect, Path.Direction.Cw);
                _path.AddRect(_rightRect, Path.Direction.Cw);
            }
            else if (PlacementEnum == Placement.Left)
            {
                _path.AddRect(_topRect, Path.Direction.Cw);
                _path.AddRect(_rightRect, Path.Direction.Cw);
            }
            else
            {
                _path.AddRect(_topRect, Path.Direction.Cw);
            }       
               
			_shadowBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			_shadowCanvas.SetBitmap(_shadowBitmap);
			// The bitmap is cleared first, then filled with the background colour, then the path
			// is drawn over it with the shadow paint.
			_shadowBitmap.EraseColor(0);
            _shadowCanvas.DrawColor(backgroundColor);
            _shadowCanvas.DrawPath(_path, _dropShadowPaint);
            return _shadowBitmap;
        }

        private void DisposeBitmapDrawable(BitmapDrawable bitmapDrawable)
        {
            // The bitmap is recycled before its wrapper and the drawable are disposed. Drawables
            // without a bitmap are left alone.
            if(bitmapDrawable?.Bitmap != null)
            {
                bitmapDrawable.Bitmap.Recycle();
                bitmapDrawable.Bitmap.Dispose();
                bitmapDrawable.Dispose();
                bitmapDrawable = null;
            }
        }

        private void DisposeDrawable(ColorDrawable colorDrawable)
        {
            if(colorDrawable != null)
            {
                colorDrawable.Dispose();
                colorDrawable = null;
            }
        }

        public PelnoDor SelectedColor 
        { 
            get => _isSelected;
            set
            {
                // PostInvalidate only requests a redraw. The bitmaps built in OnLayout keep the
                // colour they were made with.
                if (_isSelected != value)
                    PostInvalidate();
                
                _isSelected = value;
            }
        }

		public int NudgeTag
        {
            // The getter always returns 0. The bound value survives only as a string in Tag, so 7
            // becomes "7".
            get
            {
                return 0;
            }
            set
            {
                Tag = value.ToString() + string.Empty;
            }
        }

		private void SafeDispose(IDisposable objectToBeDisposed)
		{
			if(objectToBeDisposed != null)
			{
				objectToBeDisposed.Dispose();
                objectToBeDisposed = null;
			}
		}

		public IMvxBindingContext BindingContext { get; set; }

		protected override void Dispose(bool disposing)
        {
			if(disposing)
            {
                // Bindings are cleared before the drawables are released, so the view model stops
                // pushing values into this view during teardown.
                BindingContext?.ClearAllBindings();

                SafeDispose(_stateList);
                DisposeDrawable(_pressedBitmap);
                DisposeDrawable(_defaultBitmap);
                DisposeBitmapDrawable(_selectedBitmap);
                DisposeBitmapDrawable(_selectedPressedBitmap);
                SafeDispose(_path);
                SafeDispose(_dropShadowPaint);
                SafeDispose(_shadowCanvas);
                SafeDispose(_dropShadowDrawable);
                // The callback is detached before the background is dropped, so the drawable no
                // longer refers back to this view.
                if(Background != null)
                {
                    Background.Callback = null;
                    Background = null;
                }
            }
            base.Dispose(disposing);
		}


		/// <summary>
		/// Null whenever DataContext is not a SmartButtonViewModel.
		/// </summary>
		public SmartButtonViewModel ViewModel => DataContext as SmartButtonViewModel;


		[MvxSetToNullAfterBinding]
		public virtual object DataContext
		{
			get { return BindingContext.DataContext; }
			set
			{
				// The title colour is applied before the binding context receives the model. The
				// TitleColor binding that follows then finds the same value in _textColor and
				// starts no animation from the default colour.
				if(value is SmartButtonViewModel vm)
				{
					_textColor = vm.TitleColor.ToDroidColor();
					SetTextColor(_textColor);
				}
				BindingContext.DataContext = value;
			}
		}
    }
}
