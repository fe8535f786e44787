/*
 * Common base for the firmware update screens. The presentation attribute shows each subclass
 * inside Resource.Id.container of the activity hosting AccessoryFirmwareUpdateRootViewModel,
 * without adding it to the back stack. After the inherited image constraints, the image height is
 * capped at 20% of the parent.
 */
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Droid.Areas.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ConstraintLayout = AndroidX.ConstraintLayout;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base
{
    [MvxFragmentPresentation(
        typeof(AccessoryFirmwareUpdateRootViewModel),
        Resource.Id.container,
        false)]
    public abstract class BaseAccessoryFirmwareUpdateFragment<TFragment, TViewModel> :
        BaseStandardFragment<TFragment, TViewModel>
            where TFragment : BaseAccessoryFirmwareUpdateFragment<TFragment, TViewModel>
            where TViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        // Overridden Methods

        protected override void SetupImageConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // The inherited placement runs first; the percent height is then added on top of it.
            base.SetupImageConstraints(constraintSet);

            constraintSet
                .ConstrainPercentHeight(_imageView.Id, 0.2f);
        }
    }
}
