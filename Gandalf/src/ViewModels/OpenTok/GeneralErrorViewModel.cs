/*
 * Shows a generic live assistance failure page with an alert-coloured failure icon, a bold title,
 * two body labels and a footer holding a single Close button. On construction it registers itself
 * with TAStateManager under the VoIP manager's basic info id. Prepare looks up the arguments
 * stored under the passed id and takes the live assistance view model from them. Closing removes
 * that registration, shuts down the live assistance view model and closes its view. It then closes
 * this page as well, but only when CloseThis is set.
 */
using System;
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Resources;
using Gandalf.Classes;

namespace Gandalf.ViewModels.OpenTok
{
    public class GeneralErrorViewModel : BasicInfoPageViewModel 
    {
        /// <summary>
        /// These are the arguments found in the state manager in Prepare, not the parameter object
        /// that was passed in.
        /// </summary>
        private TAInitArguments InitArguments;
        LiveAssistanceViewModel _liveSupportViewModel;

        private readonly IVoipManager _voipCallManager;
        private readonly IMvxNavigationService _navigationService;
        private readonly TAStateManager _tAStateManager;

        private LabelViewModel _errorGeneralHeader2;
        private LabelViewModel _errorGeneralBody;
        private LabelViewModel _errorGeneralBody2;

        public FooterViewModel FooterViewModel {get; private set;}
        /// <summary>
        /// When false, OnClose closes only the live assistance view and leaves this page open.
        /// </summary>
        public bool CloseThis {
            get;
            set;
        }

        public LabelViewModel ErrorGeneralHeader2 {
            get => _errorGeneralHeader2;
            protected set {
                _errorGeneralHeader2 = value;
                RaisePropertyChanged (() => ErrorGeneralHeader2);
            }
        }

        public LabelViewModel ErrorGeneralBody {
            get => _errorGeneralBody;
            protected set {
                _errorGeneralBody = value;
                RaisePropertyChanged (() => ErrorGeneralBody);
            }
        }

        public LabelViewModel ErrorGeneralBody2 {
            get => _errorGeneralBody2;
            protected set {
                _errorGeneralBody2 = value;
                RaisePropertyChanged (() => ErrorGeneralBody2);
            }
        }

        public GeneralErrorViewModel(IVoipManager voipManager,IMvxNavigationService navigationService, TAStateManager tAStateManager )
        {
            _voipCallManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
            _tAStateManager = tAStateManager ?? throw new ArgumentNullException(nameof(tAStateManager));

            _navigationService = navigationService;

            Image = new IconViewModel
            {
                IconName = "con_middle_fail",
                NormalColor = SharedThemeManager.LightTheme.Alert
            };

            Title = new LabelViewModel()
            {
                Text = new StringsIds("LiveAssistanceErrorGeneralHeader"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Title
            };

            ErrorGeneralBody = new LabelViewModel
            {
                Text = new StringsIds("LiveAssistanceErrorGeneralBody"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Title
            };

            ErrorGeneralBody2 = new LabelViewModel
            {
                Text = new StringsIds("LiveAssistanceErrorGeneralBody2"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Title
            };

            //Footer 
            FooterViewModel = FooterViewModelFactory.CreateFooter(ColorStyles.Light);
            
            // The button has no icon (null) and runs OnClose.
            FooterViewModel
                .AddBoldButton(
                    null, 
                    new StringsIds("ToolbarItemClose"),
                    new MvxCommand(OnClose));

            Title.Bolded();

            // Creates the state entry for this id. OnClose removes it again.
            tAStateManager.StartNew(_voipCallManager.BasicInfoViewModelId).ViewModel = this;
        }

        public override void Prepare (TAInitArguments parameter)
        {
            TAStateManager tAStateManager = MvvmCross.Mvx.IoCProvider.GetSingleton<TAStateManager>();
            //Grabs the initialization parameters and sets the local variable
            InitArguments = tAStateManager[parameter.Id];

            //grab the live assistance view model 
            _liveSupportViewModel = InitArguments.ViewModel as LiveAssistanceViewModel;
        }

        /// <summary>
        /// Order matters here. The state entry is removed and the live assistance view model is
        /// told to close before its view is navigated away, and this page's own close awaits that
        /// first close.
        /// </summary>
        public override async void OnClose()
        {
            _tAStateManager.Remove(_voipCallManager.BasicInfoViewModelId);
            // Requires Prepare to have found a LiveAssistanceViewModel in the state entry.
            _liveSupportViewModel.LiveSupportVMClose();

            await _navigationService.Close(_liveSupportViewModel);

            if (CloseThis)
            {
                await _navigationService.Close(this);
            }
        }
    }
}
