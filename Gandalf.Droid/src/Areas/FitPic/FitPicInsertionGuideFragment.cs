/*
 * Insertion-guide page: adds a circular page counter and a pagination image to the base FitPic
 * controls, places them with constraints, and binds them to the view model. The counter sits under
 * the navigation bar, the title under the counter, the image between the title and the pagination
 * image, and the pagination image above the primary button. Widths are capped as fractions of the
 * device width. SetupConstraints runs the base setup, adds the placements for the two extra
 * controls, then applies everything to the container.
 */
using Android.Graphics;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using FFImageLoading.Cross;
using Gandalf.Converters;
using Gandalf.Droid.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;
using Gandalf.FitPic.ViewModels;
using Google.Android.Material.CircularProgressIndicator;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.BindingContext;
using Android.Content;
using Android.Views;

namespace Gandalf.Droid.Areas.FitPic
{
    public class FitPicInsertionGuideFragment : BaseFitPicFragment<FitPicInsertionGuideFragment, FitPicInsertionGuideViewModel>
    {
        private TextView _pageCounter;
        private MvxCachedImageView _paginationView;

        /// <summary>
        /// Width in physical pixels; the max-width constraints below are derived from it.
        /// </summary>
        private int DeviceWidth => Resources.DisplayMetrics.WidthPixels;

        protected override IEnumerable<View> CreateControls(Context context)
        {
            // The new controls are appended after the base controls, so the base views already
            // exist when the constraints refer to them.
            return base.CreateControls(context).Append(CreatePageLabel(context)).Append(CreatePageControl(context));
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different pagination control; the constraints below
        /// use _paginationView by Id.
        /// </summary>
        protected virtual View CreatePageControl(Context context)
        {
            // Layout size is given in raw pixels (240 x 80), not density-independent units.
            _paginationView = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(240, 80),
                LayoutDirection = LayoutDirection.Ltr
            };
            // Centered scale type shows the pagination image at its own size inside the 240 x 80
            // box.
            _paginationView.SetScaleType(ImageView.ScaleType.Center);
            return _paginationView;
        }

        private TextView CreatePageLabel(Context context)
        {
            _pageCounter = new TextView(context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(100, 100),
                Gravity = GravityFlags.Center,
                TextAlignment = global::Android.Views.TextAlignment.Center,
                Id = View.GenerateViewId(),
                TextSize = 26
            };
            // Circle filled with the theme's brand color, with white text on top.
            _pageCounter.Background = AndroidDrawables.Circle(SharedThemeManager.Theme.Brand.ToDroidIntColor());
            _pageCounter.SetTextColor(Color.White);
            return _pageCounter;
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupPageCounterConstraints(constraintSet);
            SetupPageControlConstraints(constraintSet);
            // Applied last, after the base and the extra constraints, so every placement above
            // takes effect together.
            constraintSet.ApplyTo(_container);
        }

        private void SetupPageControlConstraints(ConstraintSet set)
        {
            set.CenterHorizontally(_paginationView.Id, 0);
            set.Connect(_paginationView.Id, ConstraintSet.Bottom, _primaryButton.Id, ConstraintSet.Top, 40);
        }

        protected override void SetupImageConstraints(ConstraintSet set)
        {
            set.CenterHorizontally(_imageView.Id, 0);
            // Caps the image at 85 percent of the device width; with 1080 pixels that is 918.
            set.ConstrainMaxWidth(_imageView.Id, Convert.ToInt32(0.85 * DeviceWidth));
            set.Connect(_imageView.Id, ConstraintSet.Top, _titleLabel.Id, ConstraintSet.Bottom);
            // Bottom is tied to the pagination image, which keeps the image between the title and
            // the page dots.
            set.Connect(_imageView.Id, ConstraintSet.Bottom, _paginationView.Id, ConstraintSet.Top);
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<FitPicInsertionGuideFragment, FitPicInsertionGuideViewModel> set)
        {
            base.Bind(set);    
            // CurrentPage is an int, so it passes through the converter to become the counter
            // text.
            set.Bind(_pageCounter).For(v => v.Text).To(vm => vm.CurrentPage).WithConversion<IntToStringValueConverter>();
            set.Bind(_paginationView).For(v => v.ImagePath).To(vm => vm.PaginationImageSource);
        }

        protected override void SetupTitleConstraints(ConstraintSet set)
        {
            set.CenterHorizontally(_titleLabel.Id, 0);
            set.Connect(_titleLabel.Id, ConstraintSet.Top, _pageCounter.Id, ConstraintSet.Bottom, 100);
            // Caps the title at 90 percent of the device width; with 1080 pixels that is 972.
            set.ConstrainMaxWidth(_titleLabel.Id, Convert.ToInt32(0.9 * DeviceWidth));
        }
        private void SetupPageCounterConstraints(ConstraintSet set)
        {
            set.CenterHorizontally(_pageCounter.Id, 0);
            // Places the counter 50 pixels below the navigation bar, which in turn positions the
            // title 100 below it.
            set.Connect(_pageCounter.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, 50);
        }
    }
}
