using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Helpers;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System.Linq.Expressions;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    /// <summary>
    /// - MvxFrameControl based on: https://github.com/MvvmCross/MvvmCross/blob/develop/MvvmCross/Binding/Android/Views/MvxFrameControl.cs
    /// - Initialize binding : https://stackoverflow.com/questions/38122984/mvvmcross-binding-on-a-control
    /// - The ControlBase adds the Binding functionality for custom views based on MvxFrameControl (for XLayout based controls 
    ///  we need the MvxFrameControl which holds a reference to an inflated Layout). 
    /// It also provides two abstract methods - OnPrepareControl where you can setup the bindings and OnInitializeControl where you can initialize 
    /// the views and view models.
    /// </summary>
    /// <typeparam name="TControl"></typeparam>
    /// <typeparam name="TViewModel"></typeparam>
    public abstract class ControlBase<TControl, TViewModel> : MvxFrameControl 
        where TControl : ControlBase<TControl, TViewModel>
    {
        /// <summary>
        /// Inflated in the base constructor, before the subclass constructor body runs.
        /// ResourceLayoutId must therefore not depend on subclass fields.
        /// </summary>
        protected readonly View InflatedView;

        protected ControlBase(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            InflatedView = CreateView();
        }

        /// <summary>
        /// Initialization comes before binding, so views found in OnInitializeControl exist when
        /// OnPrepareControl binds them.
        /// </summary>
        protected override void OnFinishInflate() {
            base.OnFinishInflate();
            InitializeControl();
            PrepareControl();
        }

        /// <summary>
        /// For controls created in code, where OnFinishInflate never runs. Calling it on an
        /// inflated control runs the initialization and binding a second time.
        /// </summary>
        public void ForceInitializeOfControl() {
            InitializeControl();
            PrepareControl();
        }

        public virtual bool IsVisible {
            get { return Visibility == ViewStates.Visible; }
            set {
                if (value) {
                    Visibility = ViewStates.Visible;
                } else {
                    Visibility = ViewStates.Gone;
                }
            }
        }


        protected TViewModel ViewModel {
            get {
                // Throws InvalidCastException if the DataContext is of a different type.
                return (TViewModel)DataContext;
            }
        }

        #region IDisposable

        protected override void Dispose(bool disposing) {
            if (disposing) {
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        #endregion

        protected abstract void OnPrepareControl(MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected abstract int ResourceLayoutId { get; }

        protected virtual void InitializeControl() {
            ExceptionHelper.CatchAll(() => {
                OnInitializeControl();
            });
        }

        protected virtual void PrepareControl() {
            ExceptionHelper.CatchAll(() => {
                if (DataContext != null) {
                    Bind();
                } else {
                    this.DelayBind(Bind);
                }
            });
        }

        protected void Bind() {
            var set = (this as TControl).CreateBindingSet<TControl, TViewModel>();
            OnPrepareControl(set);
            set.Apply();
        }

        //https://github.com/MvvmCross/MvvmCross/blob/develop/MvvmCross/Platforms/Android/Views/MvxSimpleLayoutInflaterHolder.cs
        View CreateView(bool attachToRoot = true) {
            // Inflating with this view as the root attaches the layout as a child. The returned
            // view is this control itself, not the layout's root.
            return CreateInflater().Inflate(ResourceLayoutId, this);
        }

        protected abstract void OnInitializeControl();


        //https://github.com/MvvmCross/MvvmCross/blob/develop/MvvmCross/Platforms/Android/Views/MvxSimpleLayoutInflaterHolder.cs#L25
        LayoutInflater CreateInflater() {
            return LayoutInflater.From(Context);
        }
    }

    /// <summary>
    /// - Initialize binding : 
    /// The FrameLayoutBase adds the Binding functionality for Views that are based on Android FrameLayouts.
    /// It also provides the abstract method OnPrepareControl where you can setup the bindings.
    /// </summary>
    public abstract class FrameLayoutBase<TControl, TViewModel> : FrameLayout, IMvxBindingContextOwner
		where TControl : FrameLayoutBase<TControl, TViewModel>
		where TViewModel : MvxViewModel
    {
		#region constructors
		protected FrameLayoutBase(Context context) : base(context)
        {
            Initialize();
        }

        protected FrameLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected FrameLayoutBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
		#endregion

		#region public API
		public IMvxBindingContext BindingContext { get; set; }

		protected TViewModel ViewModel => (TViewModel)DataContext;

		[MvxSetToNullAfterBinding]
		public virtual object DataContext
		{
			get
			{
				return BindingContext.DataContext;
			}
			set
			{
                BindingContext.DataContext = value;
			}
		}
		#endregion

		#region protected API 

		protected void Bind()
		{
			var set = (this as TControl).CreateBindingSet<TControl, TViewModel>();
			OnPrepareControl(set);
			set.Apply();
            OnApplyCalled();
		}

        protected virtual void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            base.OnMeasure(measureSpecContainer.WidthMeasureSpec, measureSpecContainer.HeightMeasureSpec);
        }

        /// <summary>
        /// This method is called when the Apply so binding when the set is Applied.
        /// Subclass this when you want to do some specific behaviour after the binding is done
        /// </summary>
        protected virtual void OnApplyCalled()
		{
		}
		#endregion

		#region private API
		/// <summary>
		/// Called from every constructor, before the subclass constructor body runs. A subclass's
		/// OnPrepareControl may therefore run before its own fields are set, if a DataContext were
		/// already present.
		/// </summary>
		private void Initialize()
        {
            SetupBinding();
		}

		//To make it simpler attach the bind to this view and clear it when the view is removed.
		private void SetupBinding()
        {
            // The binding context has to exist before DataContext is read, because the DataContext
            // getter goes through it.
            var layoutInflaterHolder = Context as IMvxLayoutInflaterHolder;
            if (layoutInflaterHolder != null)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            ExceptionHelper.CatchAll(() =>
            {
                if (DataContext != null)
                {
                    Bind();
                }
                else
                {
                    this.DelayBind(Bind);
                }
            });
        }

        protected abstract void OnPrepareControl(MvxFluentBindingDescriptionSet<TControl, TViewModel> set);
        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				BindingContext.ClearAllBindings();
			}
			base.Dispose(disposing);
		}
		#endregion
    }
}
