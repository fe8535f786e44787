/*
 * Shows an Auracast error dialog whose title and message come from the keys in the parameter, with
 * a single OK action that closes it. MvvmCross calls Prepare before Initialize, and Initialize
 * relies on the parameter stored there. Closing also completes CloseCompletionSource when a caller
 * has set one.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using Gandalf.Classes;

namespace Gandalf.Auracast
{
    public class AuracastErrorDialogViewModel : BaseAuracastDialogViewModel<AuracastDialogParameter>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        private AuracastDialogParameter _parameter;

        public AuracastErrorDialogViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }
        
        public override async Task Initialize()
        {
            await base.Initialize();
            Title.Text = new StringsIds(_parameter.TitleUiTestId);
            Message.Text = new StringsIds(_parameter.MessageUiTestId);
            PrimaryAction.Label.Text = new StringsIds("ConnectivityButtonOK");
        }
        
        public override void Prepare(AuracastDialogParameter parameter)
        {
            base.Prepare();
            _parameter = parameter;
        }
        
        public override float CustomBottomMargin => 20;

        /// <summary>
        /// The completion source is signalled before navigation closes the view, so a waiting
        /// caller resumes with true.
        /// </summary>
        protected override Task DoPrimaryCommand()
        {
            CloseCompletionSource?.SetResult(true);
            
            return NavigationService.Close(this);
        }
    }
}
