/*
 * Builds and shows the pairing confirmation dialog for one scanned pair and reports the user's
 * choice through a TaskCompletionSource supplied by the caller. ShowRandomPairingDialog uses the
 * monaural dialog for a Left or Right configuration and the binaural dialog for Binaural. Any
 * other configuration completes the source at once with NoMatchingDialog. The dialog builders wire
 * each button to TrySetResult, so the returned task completes only when a button is pressed, and
 * only the first press counts. Body texts are resource strings in which the "[HI NAME]"
 * placeholder is replaced by the device name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.Classes;
using MvvmCross.Commands;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers.Scanning;
using Gandalf.ViewModels;

namespace Gandalf.PairingFlow.Scanning
{
    public class PairingFlowDialogs
    {
        /// <summary>
        /// The dialog buttons produce Yes and No, and an unsupported configuration produces
        /// NoMatchingDialog; this class never sets Ok.
        /// </summary>
        public enum Answer
        {
            NoMatchingDialog,
            Yes,
            No,
            Ok
        }
            
        /// <summary>
        /// A blank line placed between the two resource paragraphs that are joined into one dialog
        /// body.
        /// </summary>
        private readonly string _lineShifts = "\n\n";

        public Task<Answer> ShowRandomPairingDialog(BleScanPair scanPair, TaskCompletionSource<Answer> taskCompletionSource)
        {
            switch (scanPair.Configuration)
            {
                case HearingSystemConfiguration.Left:
                case HearingSystemConfiguration.Right:
                    AskUserToConfirmPairingMonaural(scanPair.DeviceName, scanPair.Configuration == HearingSystemConfiguration.Left, taskCompletionSource);
                    return taskCompletionSource.Task;
                case HearingSystemConfiguration.Binaural:
                    AskUserToConfirmPairingBinaural(scanPair, taskCompletionSource);
                    return taskCompletionSource.Task;
            }

            // SetResult throws if the source is already completed, so each call needs a new
            // source, as PairingFlowDialogManager supplies.
            taskCompletionSource.SetResult(Answer.NoMatchingDialog);
            return taskCompletionSource.Task;
        }

        private void AskUserToConfirmPairingBinaural(BleScanPair scanPair, TaskCompletionSource<Answer> taskCompletionSource)
        {
            StringsIds buttonTextYes = null;
            StringsIds titleText;
            StringsIds bodyText;
            StringsIds buttonTextExtraDarkColor;
            StringsIds buttonTextNo;
            GNOrientation placementOrientation;

            var hearingInstrumentMissing = string.Empty;
            var hasHearingInstrumentMissing = false;
            // The left side is checked first. A missing left instrument selects the MissingRight
            // body and button strings, and a missing right instrument selects the MissingLeft
            // ones.
            if (scanPair.LeftHearingInstrument.IsMissing)
            {
                hasHearingInstrumentMissing = true;
                hearingInstrumentMissing = Resources.Strings.DroidPairBodyFinishMissingRight;
                buttonTextYes = new StringsIds("DroidPairButtonConnectMissingRight");
            }
            else if (scanPair.RightHearingInstrument.IsMissing)
            {
                hasHearingInstrumentMissing = true;
                hearingInstrumentMissing = Resources.Strings.DroidPairBodyFinishMissingLeft;
                buttonTextYes = new StringsIds("DroidPairButtonConnectMissingLeft");
            }

            // A missing side gives a vertical layout with a connect button and a search button. A
            // complete set gives a horizontal Yes/No layout whose body joins two paragraphs.
            if (hasHearingInstrumentMissing)
            {
                titleText = new StringsIds("DroidPairTitleMissing");
                bodyText = new StringsIds("DroidPairBodySet", InsertHiName(hearingInstrumentMissing, scanPair.DeviceName));
                // In both branches the Yes answer is bound to the dark-styled button.
                buttonTextExtraDarkColor = buttonTextYes;
                buttonTextNo = new StringsIds("DroidPairButtonSearch");
                placementOrientation = GNOrientation.Vertical;
            }
            else
            {
                titleText = new StringsIds("DroidPairTitleSet");
                bodyText = new StringsIds("DroidPairBodySet", InsertHiName(Resources.Strings.DroidPairBodySet + _lineShifts + Resources.Strings.DroidPairBodyFinishSet, scanPair.DeviceName));
                buttonTextExtraDarkColor = new StringsIds("DroidPairButtonYes");
                buttonTextNo = new StringsIds("DroidPairButtonNo");
                placementOrientation = GNOrientation.Horizontal;
            }

            var buttonYes = DialogViewModelInitArguments.CreateDefaultButton(buttonTextExtraDarkColor, new MvxCommand(() => { taskCompletionSource.TrySetResult(Answer.Yes); }), true);
            var buttonNo = DialogViewModelInitArguments.CreateDefaultButton(buttonTextNo, new MvxCommand(() => { taskCompletionSource.TrySetResult(Answer.No); }), true);
            // No is listed before Yes, and this list order is the order the buttons are passed to
            // the dialog.
            var buttons = new List<DialogButtonViewModel> { buttonNo, buttonYes };

            DialogViewModel.ShowDialog(titleText, bodyText, buttons, float.NaN, DialogPlacement.NotSet, null, false, null, true, placementOrientation, uitestid: "DialogBoxPairWithHis");
        }

        private void AskUserToConfirmPairingMonaural(string hiName, bool isMonauralLeft, TaskCompletionSource<Answer> taskCompletionSource)
        {
            var titleText = new StringsIds("DroidPairTitleSingle");

            string bodyTextField;
            string bodyTextKey;
            if (isMonauralLeft)
            {
                bodyTextField = InsertHiName(Resources.Strings.DroidPairBodyLeft + _lineShifts + Resources.Strings.DroidPairBodyFinishSolo, hiName);
                bodyTextKey = "DroidPairBodyLeft";
            }
            else
            {
                bodyTextField = InsertHiName(Resources.Strings.DroidPairBodyRight + _lineShifts + Resources.Strings.DroidPairBodyFinishSolo, hiName);
                bodyTextKey = "DroidPairBodyRight";
            }

            var bodyText = new StringsIds(bodyTextKey, bodyTextField);
            var buttonYes = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DroidPairButtonYes"), new MvxCommand(() => { taskCompletionSource.TrySetResult(Answer.Yes); }), true);
            var buttonNo = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DroidPairButtonNo"), new MvxCommand(() => { taskCompletionSource.TrySetResult(Answer.No); }), true);

            // Uses the shorter ShowDialog overload. The left/right flag only chooses which side's
            // body text is shown.
            DialogViewModel.ShowDialog(titleText, bodyText, new[] { buttonNo, buttonYes }, "DialogBoxPairWithHis");
        }

        /// <summary>
        /// Replaces every occurrence of the literal "[HI NAME]"; a text that lacks it is returned
        /// unchanged.
        /// </summary>
        private string InsertHiName(string textWithPlaceholder, string hiName)
        {
            return textWithPlaceholder.Replace("[HI NAME]", hiName);
        }
    }
}
