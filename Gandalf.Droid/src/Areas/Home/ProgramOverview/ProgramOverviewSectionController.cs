/*
 * One section of the program overview: a header label above a grid RecyclerView of programs, with
 * 10dp top and 20dp bottom padding. After inflation it takes the grid span count from an integer
 * resource. It then binds in one of two ways, depending on whether a data context already exists.
 * The bound path follows Header and Programs and wires item clicks; the delayed path binds only
 * the header text and test identifier and copies the program list once.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Gandalf.Converters;
using Gandalf.Droid.Controls.PullToRefresh;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared.GNBindableLayouts;

namespace Gandalf.Droid.Areas.Home.ProgramOverview
{
    [Register(nameof(ProgramOverviewSectionController))]
    public class ProgramOverviewSectionController : GNRelativeLayout<ProgramSectionViewModel>
    {
        public ProgramOverviewSectionController(Context context) : base(context)
        {
            Init(context);
        }

        public ProgramOverviewSectionController(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public ProgramOverviewSectionController(Context context, IAttributeSet attrs, int defStyle) : base(context,
            attrs, defStyle)
        {
            Init(context);
        }

        private void Init(Context context)
        {
            //Set padding at the bottom, so when user scrolls down all the items will be visible
            var topPadding = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 10,
                context.Resources.DisplayMetrics);
            
            // 20dp at the bottom against 10dp at the top; TypedValue converts each to pixels for
            // SetPadding.
            var bottomPadding = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 20,
                context.Resources.DisplayMetrics);

            SetPadding(0, topPadding, 0, bottomPadding);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            var header = FindViewById<LabelControl>(Resource.Id.section_header);
            var expGridRecyclerview = FindViewById<MvxRecyclerView>(Resource.Id.exp_grid_recyclerview);

            // The column count comes from resources, so it can differ by device configuration.
            var spanCount = Resources.GetInteger(Resource.Integer.program_overview_row_span);
            expGridRecyclerview.SetLayoutManager(new MvxGuardedGridLayoutManager(Context, spanCount));

            //NOTE: DataContext is null for both Favorites and Recent programs, where the data context is set and the layout inflated manually
            //So if not null -> means that we want to use the ProgramOverview BindingContext
            if (DataContext != null)
            {
                var bindingSet = this.CreateBindingSet<ProgramOverviewSectionController, ProgramSectionViewModel>();
                bindingSet.Bind(header).To(s => s.Header);
                bindingSet.Bind(expGridRecyclerview).For(v => v.ItemsSource).To(s => s.Programs);
                // Each grid cell is inflated from the program_overview layout in both branches.
                expGridRecyclerview.ItemTemplateId = Resource.Layout.program_overview;
                // Read once from the current view model; a command replaced later is not picked
                // up.
                expGridRecyclerview.ItemClick = ViewModel.SelectProgramItemCommand;
                bindingSet.Apply();
            }
            else
            {
                this.DelayBind(() =>
                {
                    var bindingSet = this.CreateBindingSet<ProgramOverviewSectionController, ProgramSectionViewModel>();
                    // Binds only the nested text, not the whole header model.
                    bindingSet.Bind(header).For(t => t.Text).To(s => s.Header.Text.Text);
                    bindingSet.Bind(header).For(v => v.BindTestIdentifier()).To(s => s.Header.Text.UITestID);
                
                    // Assigned directly rather than bound, so a later replacement of Programs is
                    // not reflected; no ItemClick command is set on this path.
                    expGridRecyclerview.ItemsSource = ViewModel.Programs;
                    expGridRecyclerview.ItemTemplateId = Resource.Layout.program_overview;
                    bindingSet.Apply();
                });
            }
        }
    }
}
