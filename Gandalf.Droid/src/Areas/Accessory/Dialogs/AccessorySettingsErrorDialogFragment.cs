/*
 * Settings error dialog. It extends BaseDialogFragment directly with
 * AccessorySettingsErrorDialogViewModel and declares only a parameterless constructor.
 */
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Base;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class AccessorySettingsErrorDialogFragment : BaseDialogFragment<AccessorySettingsErrorDialogFragment, AccessorySettingsErrorDialogViewModel>
    {
        // Constructors

        public AccessorySettingsErrorDialogFragment() :
            base()
        { }
    }
}
