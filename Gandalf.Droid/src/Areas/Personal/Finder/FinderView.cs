/*
 * Lays out the finder screen: a header at the top, a bottom panel at the bottom and the map
 * filling the space between them. Once a data context is set, DelayBind binds each child to its
 * part of FinderViewModel, including the map's annotation list. Measuring gives the header a fixed
 * 55 dp, lets the bottom panel choose its own height and hands the rest to the map. Layout then
 * places the three children top to bottom using those sizes.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Personal.Finder
{
    /// <summary>
    /// Gives the class a fixed Java name, so layouts can inflate it by that name.
    /// </summary>
    [Register("gandalf.droid.areas.personal.finder.FinderView")]
    public class FinderView : ViewGroup, MvvmCross.Binding.BindingContext.IMvxBindingContextOwner
    {
        private HeaderControl _headerView;
        private FinderBottomView _finderBottomView;
        private FinderMapView _finderMapView;

        private int _headerHeight;

        /// <summary>
        /// Passes straight through to the map view, so it works only after Initialize has created
        /// the map view.
        /// </summary>
        public bool LocationPermissionsGranted
        {
            get => _finderMapView.LocationPermissionsGranted;
            set => _finderMapView.LocationPermissionsGranted = value;
        }

        public FinderView(Context context) : base(context) { Initialize(); }

        public FinderView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }

        public FinderView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        /// <summary>
        /// Children are added in the order header, bottom panel, map. The binding context must
        /// exist before DelayBind registers its callback.
        /// </summary>
        void Initialize()
        {
            SetBackgroundColor(Color.White);

            _headerHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 55, Context.Resources.DisplayMetrics);

            _headerView = new HeaderControl(Context);
            AddView(_headerView);

            _finderBottomView = new FinderBottomView(Context);
            AddView(_finderBottomView);

            _finderMapView = new FinderMapView(Context);
            AddView(_finderMapView);

            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FinderView, FinderViewModel>();

                set.Bind(_headerView).To(vm => vm.Header);

                set.Bind(_finderMapView).To(vm => vm.FinderMapModel);
                // The map view gets two bindings: one for its data context, and one that feeds
                // HiMapAnnotationList into Annotations, which builds the markers.
                set.Bind(_finderMapView).For(v => v.Annotations).To(vm => vm.HiMapAnnotationList);

                set.Bind(_finderBottomView).To(vm => vm.RViewModel);

                set.Apply();
            });
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            _headerView.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(_headerHeight, MeasureSpecMode.Exactly));
            // An unspecified height lets the bottom panel report its natural height. The map
            // measurement below depends on that height, so the panel must be measured first.
            _finderBottomView.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));
            // The map gets whatever height is left: with 2,000 px in total, a 55 dp header at
            // density 3.0 (165 px) and a 400 px panel, the map gets 1,435 px.
            _finderMapView.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height - _finderBottomView.MeasuredHeight - _headerHeight, MeasureSpecMode.Exactly));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _headerView.Layout(0, 0, Width, _headerHeight);

            // Uses the bottom panel's measured height, so the layout matches the split computed in
            // OnMeasure.
            _finderMapView.Layout(0, _headerHeight, Width, Height - _finderBottomView.MeasuredHeight);

            _finderBottomView.Layout(0, Height - _finderBottomView.MeasuredHeight, Width, Height);
        }

        #region BindingContext

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bindings are cleared only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            // Unlike FinderMapView, this getter assumes the binding context is set.
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// A hard cast: a DataContext of another type throws InvalidCastException instead of
        /// returning null.
        /// </summary>
        protected FinderViewModel ViewModel => (FinderViewModel)DataContext;

        #endregion BindingContext
    }
}
