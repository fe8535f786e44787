/*
 * Base for NPS dialog view models: it holds a required NPS manager for derived dialogs and turns
 * on the secondary action once the base dialog has initialized.
 */
using System;
using Gandalf.Managers.NPSManager;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gandalf.ViewModels.Base;

namespace Gandalf.ViewModels.NPS
{
    public abstract class NPSBaseDialogViewModel : BaseDialogViewModel
    {
        protected INPSManager NPSManager { get; }

        public NPSBaseDialogViewModel(IMvxNavigationService navigationService, INPSManager npsManager) : base(navigationService)
        {
            // A null manager fails here at construction rather than on first use.
            NPSManager = npsManager ?? throw new ArgumentNullException(nameof(npsManager));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            SecondaryActionVisible = true;
        }
    }
}
