/*
 * Firmware update error dialog. It derives directly from BaseDialogFragment, not the accessory
 * base, and declares only a parameterless constructor.
 */
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Base;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class AccessoryFirmwareUpdateErrorDialogFragment : BaseDialogFragment<AccessoryFirmwareUpdateErrorDialogFragment, AccessoryFirmwareUpdateErrorDialogViewModel>
    {
        // Constructors      
        
        public AccessoryFirmwareUpdateErrorDialogFragment() :
            base()
        { }
    }
}
