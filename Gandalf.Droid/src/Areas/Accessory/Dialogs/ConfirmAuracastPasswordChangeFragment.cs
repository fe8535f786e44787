/*
 * Confirmation dialog for an Auracast password change. It derives from BaseDialogFragment and
 * contains only a parameterless constructor.
 */
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Base;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class ConfirmAuracastPasswordChangeFragment : BaseDialogFragment<ConfirmAuracastPasswordChangeFragment, ConfirmAuracastPasswordChangeViewModel>
    {
        // Constructors

        public ConfirmAuracastPasswordChangeFragment() :
            base()
        { }
    }
}
