/*
 * Generic base for custom view groups that bind to a view model through MvvmCross fluent bindings
 * and measure themselves through a decoded measure-spec container. Construction creates the
 * binding context and binds either now or once a data context arrives, and OnApplyCalled runs
 * after each applied binding set. Android's OnMeasure splits the incoming specs into sizes and
 * modes and stores them in one reused MeasureSpecContainer. It then passes that container to the
 * overridable OnMeasure overload, where DecideWidth and DecideHeight fit a desired size to the
 * parent's constraint.
 */
using System;
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Views;
using Gandalf.Helpers;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    public abstract class ViewGroupBase<TControl, TViewModel> : ViewGroup, IMvxBindingContextOwner
        where TControl : ViewGroupBase<TControl, TViewModel>
        where TViewModel : MvxViewModel
    {
        /// <summary>
        /// Created lazily by the MeasureSpecContainer property and reused on every measure pass, so
        /// its values reflect only the latest pass.
        /// </summary>
        private MeasureSpecContainer _measureSpecContainer;

        protected abstract void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TControl, TViewModel> set);

        protected ViewGroupBase(Context context) : base(context)
        {
            Initialize();
        }

        protected ViewGroupBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected ViewGroupBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs,
            defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetupBinding();
        }

        private void SetupBinding()
        {
            // Currently we are taking the binding context from the context which contains it
            if (Context is IMvxLayoutInflaterHolder layoutInflaterHolder)
                BindingContext = new MvxAndroidBindingContext(Context, layoutInflaterHolder);
            else
                BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            ExceptionHelper.CatchAll(() =>
            {
                // With no data context yet, DelayBind defers Bind until one is set.
                if (DataContext != null)
                    Bind();
                else
                    this.DelayBind(Bind);
            });
        }

        protected void Bind()
        {
            var set = ((TControl)this).CreateBindingSet<TControl, TViewModel>();
            OnPrepareControl(set);
            set.Apply();

            OnApplyCalled();
        }

        /// <summary>
        /// For example, a parent passing AtMost 400 for the width produces Width 400 and WidthMode
        /// AtMost. The packed spec is also kept so the default overload can forward it unchanged.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var innerWidth = MeasureSpec.GetSize(widthMeasureSpec);
            var innerHeight = MeasureSpec.GetSize(heightMeasureSpec);
            var widthMode = MeasureSpec.GetMode(widthMeasureSpec);
            var heightMode = MeasureSpec.GetMode(heightMeasureSpec);

            MeasureSpecContainer.Width = innerWidth;
            MeasureSpecContainer.Height = innerHeight;

            MeasureSpecContainer.WidthMeasureSpec = widthMeasureSpec;
            MeasureSpecContainer.HeightMeasureSpec = heightMeasureSpec;

            MeasureSpecContainer.WidthMode = widthMode;
            MeasureSpecContainer.HeightMode = heightMode;

            // If an override of the container overload does not call the base overload, it must
            // call SetMeasuredDimension itself, because Android requires a measured size from
            // every OnMeasure.
            this.OnMeasure(this.MeasureSpecContainer);
        }

        protected int DecideWidth(MeasureSpecContainer measureSpecContainer, int desiredWidth)
        {
            return DecideSize(measureSpecContainer.WidthMode, measureSpecContainer.Width, desiredWidth);
        }

        protected int DecideHeight(MeasureSpecContainer measureSpecContainer, int desiredHeight)
        {
            return DecideSize(measureSpecContainer.HeightMode, measureSpecContainer.Height, desiredHeight);
        }

        /// <summary>
        /// With Exactly, the parent's size wins (Exactly 300 with desired 500 gives 300). With
        /// AtMost, the smaller size wins (AtMost 300 gives 200 for desired 200 and 300 for desired
        /// 500). With Unspecified, the desired size is returned as is.
        /// </summary>
        private int DecideSize(MeasureSpecMode measureSpecMode, int measureSize, int desiredSize)
        {
            if (measureSpecMode == MeasureSpecMode.Exactly)
                return measureSize;
            else if (measureSpecMode == MeasureSpecMode.AtMost)
                return Math.Min(desiredSize, measureSize);
            else
                return desiredSize;
        }

        /// <summary>
        /// The default forwards the original packed specs to ViewGroup's measurement and ignores
        /// the decoded fields.
        /// </summary>
        protected virtual void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            base.OnMeasure(measureSpecContainer.WidthMeasureSpec, measureSpecContainer.HeightMeasureSpec);
        }

        protected virtual void OnApplyCalled()
        {

        }

        private MeasureSpecContainer MeasureSpecContainer
        {
            get
            {
                if (_measureSpecContainer == null)
                {
                    _measureSpecContainer = new MeasureSpecContainer();
                }
                return _measureSpecContainer;
            }
        }

        #region MVX Binding Context
        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns null when no data context is set; a data context of another type makes the cast
        /// throw.
        /// </summary>
        protected TViewModel ViewModel => (TViewModel)DataContext;

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
        #endregion
    }
}
