/*
 * Builds the opening page of the nudging introduction: a header, caption, body text and image,
 * with a footer holding a no-thanks button that turns nudging off and closes the page, and a
 * continue button leading to NudgingIntroTipsViewModel. NudgingState carries a root view model
 * through the navigation state that NudgingStateManager keeps per Guid, and NavigationWillOccur
 * fills it in. Building the page also records in user settings that the intro was shown.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Nudging;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Persistence;
using CyveZo.App.Common;

namespace Gandalf.ViewModels.Nudging;

public class NudgingState : PageViewModelNavigationStateBase
{
    public IMvxViewModel RootViewModel { get; set; }
}

public class NudgingStateManager : NavigationStateManager<Guid, NudgingState>
{
}

public abstract class AbstractNudgingIntroViewModel : ROSPageViewModel<PageViewModelInitArguments, NudgingStateManager, NudgingState>
{
    private IPersistenceManager _persistenceManager;
    public AbstractNudgingIntroViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        // Blocks the constructor until the persistence manager task completes, so
        // _persistenceManager is ready before the setting at the end of the constructor is
        // written.
        var getPeristanctManager = Singleton.Get<IPersistenceManager>();
        getPeristanctManager.Wait();
        _persistenceManager = getPeristanctManager.Result;
        var cancelCommand = new SimplePageButtonCommand(async m =>
        {
            // Declining switches nudging off through the resolved INudgingManager and then closes
            // this page; the can-execute lambda keeps the button enabled at all times.
            Mvx.IoCProvider.Resolve<INudgingManager>().NudgingEnabled = false;
            await navigationService.Close(this);
        }, m => true);

        var cancelButton = CreateButton(cancelCommand, CreateAlternateButtonLabel(new StringsIds("NudgingIntroNoThanksButton")), null, ToolbarButtonType.Standard, Alignment.Left, Alignment.Left);

        Footer.AddButton(cancelButton);
        Footer.AddButton(this.CreateContinueButton<NudgingIntroTipsViewModel>(Alignment.Right, true, null));
  
        Title = CreateTitle(new StringsIds("NudgingIntroHeader"));
        // Written during construction, so the intro counts as shown whether the user then
        // continues or declines.
        _persistenceManager.SetUserSetting("settings.nudging.intro.shown", true);

    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        var captionHeader1 = new StringsIds("NudgingIntroCaptionHeader1");

        var body1 = new StringsIds("NudgingIntroBody1");

        return Task.FromResult(new PageElementViewModel[]{
        MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
        MessagePageElementViewModel.CreateHeaderWithText(captionHeader1),

        MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
        MessagePageElementViewModel.CreateHeaderMessageWithText(body1),

        MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),

        MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
        MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
        MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
        MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),

        ImagePageElementViewModel.CreateWithImage("image", SharedThemeManager.DarkTheme.Brand, ViewContentMode.Center),
    });
    }

    protected override void NavigationWillOccur()
    {
        // Only the first call stores a root; later navigations in the same flow keep the root that
        // was stored first.
        if (StateData.RootViewModel == null)
        {
            StateData.RootViewModel = this;
        }
    }
}
