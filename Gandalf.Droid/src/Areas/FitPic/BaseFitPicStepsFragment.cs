/*
 * Adds a step list to the FitPic fragment layout. The recycler is created after the base controls,
 * bound to the view model's Steps, and placed between the title label and the primary button. The
 * image is re-pinned under the navigation bar with a fixed share of the height.
 */
using Gandalf.Droid.Shared.Extensions;
using AndroidX.ConstraintLayout.Widget;
using Android.Views;
using Android.Content;
using Gandalf.FitPic.ViewModels;
using System.Collections.Generic;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Linq;
using Android.Util;
using MvvmCross.DroidX.RecyclerView;

namespace Gandalf.Droid.Areas.FitPic
{
    public abstract class BaseFitPicStepsFragment<TFragment, TViewModel> : BaseFitPicFragment<TFragment, TViewModel>
                                                where TFragment : BaseFitPicStepsFragment<TFragment, TViewModel>
                                                where TViewModel : BaseFitPicStepsViewModel
    {
        /// <summary>
        /// Assigned in CreateRecyclerControls, so both stay null until CreateControls has been
        /// enumerated. The binding and constraint steps read them.
        /// </summary>
        protected MvxRecyclerView _recyclerView;
        protected MvxRecyclerAdapter _recyclerAdapter;

        /// <summary>
        /// The recycler is appended last, so it follows every view the base creates.
        /// </summary>
        protected override IEnumerable<View> CreateControls(Context context) =>
            base.CreateControls(context).Append(CreateRecyclerControls(context));

        protected virtual View CreateRecyclerControls(Context context)
        {
            // A 0x0 size inside a ConstraintLayout means match constraints. The recycler's width
            // and height come from SetupRecyclerControlConstraints.
            _recyclerView = new MvxRecyclerView(context, null)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                ItemTemplateId = Resource.Layout.fitpic_step_item_view
            };

            // The adapter shares the fragment's binding context, so BindingContext must already
            // exist when the controls are created. Each step row uses the fitpic_step_item_view
            // template.
            _recyclerAdapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            _recyclerView.Adapter = _recyclerAdapter;
            _recyclerView.OverScrollMode = OverScrollMode.Never;

            return _recyclerView;
        }

        /// <summary>
        /// The base bindings run first. Then the adapter's ItemsSource follows vm.Steps, and the
        /// recycler is refilled whenever that collection changes.
        /// </summary>
        protected override void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            base.Bind(set);

            BindRecyclerControls(set);
        }

        protected virtual void BindRecyclerControls(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            set.Bind(_recyclerAdapter).For(v => v.ItemsSource).To(vm => vm.Steps);
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            SetupRecyclerControlConstraints(constraintSet);
            SetupImageConstraints(constraintSet);
        }

        /// <summary>
        /// The recycler gets 25dp of space below the title (50px at density 2.0). It spans the
        /// parent's full width and stops at the primary button's top, so its height is whatever is
        /// left between them.
        /// </summary>
        protected virtual void SetupRecyclerControlConstraints(ConstraintSet constraintSet)
        {
            int marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            constraintSet.Connect(_recyclerView.Id, (int)ConstraintSetAnchor.Top, _titleLabel.Id, (int)ConstraintSetAnchor.Bottom, marginTop);
            constraintSet.Connect(_recyclerView.Id, (int)ConstraintSetAnchor.Left, 0, (int)ConstraintSetAnchor.Left);
            constraintSet.Connect(_recyclerView.Id, (int)ConstraintSetAnchor.Right, 0, (int)ConstraintSetAnchor.Right);
            constraintSet.Connect(_recyclerView.Id, (int)ConstraintSetAnchor.Bottom, _primaryButton.Id, (int)ConstraintSetAnchor.Top);
        }

        /// <summary>
        /// Replaces the base image placement. The image sits 10dp under the navigation bar, takes
        /// 30% of the parent's height, and is centred horizontally, because it is tied to both
        /// sides with a 0.5 bias.
        /// </summary>
        protected override void SetupImageConstraints(ConstraintSet constraintSet)
        {
            var marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);

            constraintSet.Connect(_imageView.Id, (int)ConstraintSetAnchor.Top, _navigationBar.Id, (int)ConstraintSetAnchor.Bottom, marginTop);
            constraintSet.ConstrainPercentHeight(_imageView.Id, 0.3f);
            constraintSet.Connect(_imageView.Id, (int)ConstraintSetAnchor.Left, 0, (int)ConstraintSetAnchor.Left);
            constraintSet.Connect(_imageView.Id, (int)ConstraintSetAnchor.Right, 0, (int)ConstraintSetAnchor.Right);
            constraintSet.SetHorizontalBias(_imageView.Id, 0.5f);
        }
    }
}
