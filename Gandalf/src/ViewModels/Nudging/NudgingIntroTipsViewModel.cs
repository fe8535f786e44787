/*
 * Page where the user picks a nudging experience level and turns guiding tips on. On go, the
 * chosen level is saved as a user setting, tracked and applied to the nudging manager with nudging
 * enabled, and then the flow's root view model is closed. Cancelling disables nudging and closes
 * the root view model or, when there is none, this page.
 */
using System;
using System.Globalization;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Nudging;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using Persistence;
using CyveZo.App.Common;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using MvvmCross;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingIntroTipsViewModel : ROSPageViewModel<PageViewModelInitArguments, NudgingStateManager, NudgingState>
    {
        SelectionManager sel;
        IPersistenceManager persistenceManager;

        public NudgingIntroTipsViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            // Multi-select is off, so the three level choices behave as one single-choice group.
            sel = new SelectionManager(this, true);
            sel.AllowMultiSelect = false;
            Task<IPersistenceManager> t =  Singleton.Get<IPersistenceManager>();
            // Blocks the constructor until the persistence manager is available, because the go
            // command below writes settings through it.
            t.Wait();
            persistenceManager = t.Result;

            // Order matters here: the timestamp is written in UTC with the invariant culture and
            // flushed, NavigationWillOccur saves the level and enables nudging, and only then is
            // the whole flow closed through its root view model. The command is disabled while
            // NavigationBlocked is set.
            var goButton = new SimplePageButtonCommand(async (m) =>
            {
                //restart nudging with the new list 
                persistenceManager.SetUserSetting("settings.nudging.time.stamp", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
                persistenceManager.FlushUserSettings();
                NavigationWillOccur();
                await navigationService.Close(StateData.RootViewModel);
            }, m => !NavigationBlocked);

            Footer.AddButton(CreateButton(goButton, CreateBoldButtonLabel(new StringsIds("NudgingIntroGoButton")), null, ToolbarButtonType.Navigation, Alignment.Right, Alignment.Left));

            Footer.AddButton(CreateCancelButton(Alignment.Right));
            // The lambda reads PageElements each time it is evaluated, so the strategy sees the
            // items built later by CreateItems.
            NavigationStrategy = new AnySelectedItemStrategy(() => PageElements);

            Title = CreateTitle(new StringsIds("NudgingIntroHeader"));
        }

        private async void SendToDispenser(NudgingIntroTipsViewModel model)
        {
            await NavigationService.Close(model);
        }
        bool CanSendToDispenser(NudgingIntroTipsViewModel model)
        {
            return true;
        }

        #region PageViewModelBase

        /// <summary>
        /// The three choice elements are the only ChoicePageElementViewModel&lt;NudgingChoice&gt;
        /// items, and they are what NavigationWillOccur searches for.
        /// </summary>
        protected override Task<PageElementViewModel[]> CreateItems()
        {
            return Task.FromResult(new PageElementViewModel[] {
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderWithText(new StringsIds("NudgingIntroCaptionHeader2")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("NudgingIntroBody2")),
                new ChoicePageElementViewModel<NudgingChoice>(new StringsIds("NudgingIntro2Option1"), NudgingChoice.Beginner),
                new ChoicePageElementViewModel<NudgingChoice>(new StringsIds("NudgingIntro2Option2"), NudgingChoice.Intermediate),
                new ChoicePageElementViewModel<NudgingChoice>(new StringsIds("NudgingIntro2Option3"), NudgingChoice.Expert),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("NudgingReActivationSubHeader"))
            });
        }
        protected override void NavigationWillOccur()
        {
            //Save in the system/user
            var val = PageElements.First(x => x is ChoicePageElementViewModel<NudgingChoice> && ((x as ChoicePageElementViewModel<NudgingChoice>).IsSelected));
            var choice = val as ChoicePageElementViewModel<NudgingChoice>;
            // The enum value is stored as its integer, and the same integer is cast to
            // NudgingLevel below, so the two enums must keep matching numeric values.
            persistenceManager.SetUserSetting("settings.nudging.level", (int)choice.SelectedValue);
            //Track the guiding tips state - enable
            Tracker.CustomDimensionEvent().
                                  SetCustomDimension((int)choice.SelectedValue, UserDimension.ExperienceLevel);
            Tracker.GuidingTipsEvent().
                            GuidingTips("Menu", "Enable");
            var manager = Mvx.IoCProvider.Resolve<NudgingManager>();
            manager.NudgingEnabled = true;
            manager.SetSkippedStatusOnMotivationalNudges((NudgingLevel)choice.SelectedValue);
        }

        protected override async void CancelFlow()
        {
            // Nudging is disabled before any closing, so cancelling never leaves it switched on.
            Mvx.IoCProvider.Resolve<INudgingManager>().NudgingEnabled = false;
            if (this.StateData != null && this.StateData.RootViewModel != null)
                await NavigationService.Close(this.StateData.RootViewModel);
            else
                await NavigationService.Close(this);
        }
        #endregion
    }
}
