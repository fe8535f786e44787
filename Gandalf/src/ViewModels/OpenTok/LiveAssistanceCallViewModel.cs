/*
 * Builds the two white, centred labels of the incoming live assistance call notification, taking
 * the caller's name from the VoIP manager's active call when the view model is constructed.
 */
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using Resources;
using Gandalf.Classes;

namespace Gandalf.ViewModels.OpenTok
{
    public class LiveAssistanceCallViewModel : BaseViewModel
    {
        private readonly IVoipManager _voipManager;

        private LabelViewModel _title;
        private LabelViewModel _labelFromName;

        public LabelViewModel Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public LabelViewModel LabelFromName
        {
            get => _labelFromName;
            set => SetProperty(ref _labelFromName, value);
        }
        
        public LiveAssistanceCallViewModel(IVoipManager voipManager, IMvxNavigationService navigationService) : base(navigationService)
        {
            _voipManager = voipManager ?? throw new System.ArgumentNullException(nameof(voipManager));
            
           
            Title = new LabelViewModel{ Text = new StringsIds("AssistLiveCallNotificationTitle"),FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter, NormalColor = PelnoDor.WhiteColor};
            // The "[HCP.name]" placeholder in the localized text is replaced with the caller name.
            // The active call and its payload must already exist at construction, and a later
            // change to the name does not update this label.
            LabelFromName = new LabelViewModel{ Text = new StringsIds("AssistLiveCallNotificationText").Replace("[HCP.name]", _voipManager.ActiveCall.Payload.CallerName), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyCentered, NormalColor = PelnoDor.WhiteColor};
        }
    }
}
