/*
 * Page shown when nudging is re-activated, letting the user continue where they left off or start
 * from the beginning. The continue button leads to the intro tips page or the restart intro page
 * depending on a stored user setting. NavigationWillOccur applies the chosen option and records
 * this page as the flow's root view model, and cancelling disables nudging.
 */
using System;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Nudging;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using Persistence;
using CyveZo.App.Common;
using MvvmCross;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingRestartViewModel : ROSPageViewModel<PageViewModelInitArguments, NudgingStateManager, NudgingState>
    {
        SelectionManager sel;
        IPersistenceManager persistenceManager;

        public NudgingRestartViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            sel = new SelectionManager(this, true);
            sel.AllowMultiSelect = false;
            // Waits synchronously so that the setting read below can use the persistence manager
            // inside the constructor.
            Task<IPersistenceManager> t = Singleton.Get<IPersistenceManager>();
            t.Wait();
            persistenceManager = t.Result;

            var goButton = new SimplePageButtonCommand(
                (m) =>
                {
                    if (NavigationBlocked == false)
                    {
                        NavigationWillOccur();
                    }
                }, m => !NavigationBlocked);

            //if restart nudging intro screens has not been seen, open the intro screens
            if (!persistenceManager.GetUserSettingAsBool("settings.nudging.restart.intro.screens"))
            {
                // When the restart intro setting reads false, continue targets the intro tips
                // page; when it reads true, continue targets the restart intro page.
                Footer.AddButton(this.CreateContinueButton<NudgingIntroTipsViewModel>(Alignment.Right));
            }
            else
            {
                Footer.AddButton(this.CreateContinueButton<NudgingRestartIntroViewModel>(Alignment.Right));
            }

            Footer.AddButton(CreateCancelButton(Alignment.Right));

            NavigationStrategy = new AnySelectedItemStrategy(() => PageElements);

            Title = CreateTitle(new StringsIds("NudgingReActivationHeader"));
        }

        /// <summary>
        /// Nudging is switched off first. With flow state present, the base cancel handles closing;
        /// otherwise only this page is closed.
        /// </summary>
        protected override async void CancelFlow()
        {
            Mvx.IoCProvider.Resolve<INudgingManager>().NudgingEnabled = false;
            if (StateData != null)
                base.CancelFlow();
            else
                await NavigationService.Close(this);
        }

        #region PageViewModelBase

        /// <summary>
        /// The two restart options are the only
        /// MultipleChoiceHeaderPageElementViewModel&lt;NudgingRestartChoice&gt; items, and they are
        /// what NavigationWillOccur looks for.
        /// </summary>
        protected override Task<PageElementViewModel[]> CreateItems()
        {
            return Task.FromResult(new PageElementViewModel[] {
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderWithText(new StringsIds("NudgingReActivationCaptionHeader")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),                                
                MessagePageElementViewModel.CreateTitleWithText(new StringsIds("NudgingReActivationBody")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                new MultipleChoiceHeaderPageElementViewModel<NudgingRestartChoice>(new StringsIds("NudgingReActivationOption1"), NudgingRestartChoice.ContinueFromWhereYouLeft),
                new MultipleChoiceHeaderPageElementViewModel<NudgingRestartChoice>(new StringsIds("NudgingReActivationOption2"), NudgingRestartChoice.StartFromTheBeginning)
            });
        }

        protected override void NavigationWillOccur()
        {
            // First throws InvalidOperationException when neither option is selected.
            var val = PageElements.First(x => x is MultipleChoiceHeaderPageElementViewModel<NudgingRestartChoice> && (x as MultipleChoiceHeaderPageElementViewModel<NudgingRestartChoice>).IsSelected);
            var choice = (MultipleChoiceHeaderPageElementViewModel<NudgingRestartChoice>)val;
            switch (choice.SelectedValue)
            {
                case NudgingRestartChoice.ContinueFromWhereYouLeft:
                    break;
                // Starting over writes -1 as the nudging level and has the nudging manager
                // singleton reload its items; continuing changes nothing.
                case NudgingRestartChoice.StartFromTheBeginning:
                    persistenceManager.SetUserSetting("settings.nudging.level", -1);
                    Mvx.IoCProvider.GetSingleton<NudgingManager>().ReloadItems();
                    break;
            }
            // Recording this page as root means that a later page closing StateData.RootViewModel,
            // as the intro tips go button does, closes back through this page. StateData must be
            // non-null here.
            StateData.RootViewModel = this;
        }
        #endregion
    }
}
