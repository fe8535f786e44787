/*
 * Builds a page that reports problems found by the RSR preflight checks: a subtitle between two
 * empty caption headers, then one alert per problem category set in StateData.PreflightResult. The
 * footer holds a cancel button that asks for confirmation and a close button. Pressing close
 * navigates back to StateData.Launcher and records a "Leave" tracking event named after LeaveView.
 * The wizard status indicator is hidden on this page.
 */
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Pages.Common;
using GN.UI.DesignSystem.CommonTypes;
using MvvmCross.Navigation;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gandalf.ROS.RSR;

[NavigationFlow(IsStart = false)]
public class ContactDispenserViewModel : RsrPageViewModel<PageViewModelInitArguments>
{
    #region Constructor

    public ContactDispenserViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        Footer.AddButton(CreateRsrCancelButtonWithConfirmation());
        Footer.AddButton(CreateButton(new SimplePageButtonCommand(async _ =>
        {
            // The close is awaited first, so the tracking event is recorded only after navigation
            // back to the launcher has finished.
            await NavigationService.Close(StateData.Launcher);
            Tracker.RSREvent().FittingRequestFinished("Leave", LeaveView(), "N/A");
        }, _ => true),
            new LabelViewModel() { Text = new StringsIds("ROSNewRSRButtonClose"), FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter }));

        WizardStatusViewModel.ShowView = false;
    }

    #endregion

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        List<PageElementViewModel> elements = new List<PageElementViewModel>
        {
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRContactDispenserLabelSubtitle")),
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
        };

        // PreflightResult is a flag set, so each category is checked separately and several alerts
        // can appear together.
        if (StateData.PreflightResult.HasFlag(RSRPreflightResult.HearingHasChanged))
        {
            elements.Add(ContactDispenserAlertViewModel.CreateHearingProblemViewModel());
        }

        // Faulty aids and a bad fit share one device alert, which is added once even when both
        // flags are set.
        if (StateData.PreflightResult.HasFlag(RSRPreflightResult.HearingAidsAreFaulty) || StateData.PreflightResult.HasFlag(RSRPreflightResult.HearingAidsDoNotFit))
        {
            elements.Add(ContactDispenserAlertViewModel.CreateDeviceProblemViewModel());
        }

        // Nothing here awaits; the list is wrapped in a completed task to satisfy the async
        // override.
        return Task.FromResult(elements.ToArray());
    }

    protected override string LeaveView() => "ContactDispenserWithProblem";

    /// <summary>
    /// Lazily yields an image, a caption header and a body text, in that order.
    /// </summary>
    private IEnumerable<PageElementViewModel> CreateElement(StringsIds title, StringsIds text, string imageName)
    {
        yield return ImagePageElementViewModel.CreateWithImage(imageName, SharedThemeManager.LightTheme.Brand);

        yield return MessagePageElementViewModel.CreateCaptionHeaderWithText(title);

        yield return MessagePageElementViewModel.CreateDefaultWithText(text);
    }
}
