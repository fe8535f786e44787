/*
 * Shows one confirmation dialog per scanned pair, in the order the pairs were given. It returns
 * the first pair the user accepts, or null if every dialog is declined or skipped, or the flow is
 * cancelled. DisplayPairingDialogs creates a new TaskCompletionSource for each dialog and passes
 * it to PairingFlowDialogs, whose buttons complete it. CancelDisplayPairingDialogs closes the
 * dialog and cancels that same source, which ends the waiting loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers.Scanning;
using Gandalf.ViewModels;

namespace Gandalf.PairingFlow.Scanning
{
    public class PairingFlowDialogManager
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowDialogManager>();

        private readonly PairingFlowDialogs _dialog;
        /// <summary>
        /// Filled once in the constructor and drained by DisplayPairingDialogs, so a second call
        /// after the queue is empty returns null at once.
        /// </summary>
        private readonly Queue<BleScanPair> _foundDevicesQueue = new Queue<BleScanPair>();
        /// <summary>
        /// Holds the source for the dialog now on screen so CancelDisplayPairingDialogs can cancel
        /// it from outside the loop; null until the first dialog.
        /// </summary>
        private TaskCompletionSource<PairingFlowDialogs.Answer> _taskCompletionSource;

        public PairingFlowDialogManager(IEnumerable<BleScanPair> scanPairList)
        {
            _dialog = new PairingFlowDialogs();

            scanPairList.ForEach(pair => { _foundDevicesQueue.Enqueue(pair); });
        }

        public async Task<BleScanPair> DisplayPairingDialogs()
        {
            // Each pass waits for one dialog to be answered before dequeuing the next, so dialogs
            // appear one at a time.
            while (_foundDevicesQueue.Any())
            {
                var scanPair = _foundDevicesQueue.Dequeue();

                _taskCompletionSource = new TaskCompletionSource<PairingFlowDialogs.Answer>();
                PairingFlowDialogs.Answer answer;
                try
                {
                    answer = await _dialog.ShowRandomPairingDialog(scanPair, _taskCompletionSource);
                }
                catch (OperationCanceledException) when (_taskCompletionSource.Task.IsCanceled)
                {
                    return null;
                }
                // Checked again after the await so a cancelled source never reaches the answer
                // switch.
                if (_taskCompletionSource.Task.IsCanceled)
                {
                    return null; // Flow is stopped/canceled/redirected elsewhere, so we return null instead of wait for answer that never comes
                }

                switch (answer)
                {
                    // An unmatched configuration is logged and skipped, and No and Ok also move on
                    // to the next queued pair.
                    case PairingFlowDialogs.Answer.NoMatchingDialog:
                        Logger.Error("DisplayPairingDialogs - ScanPair did not match a valid dialog");
                        break;
                    case PairingFlowDialogs.Answer.Yes:
                        return scanPair;
                    case PairingFlowDialogs.Answer.No:
                        break;
                    case PairingFlowDialogs.Answer.Ok:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return null;
        }

        public void CancelDisplayPairingDialogs()
        {
            try
            {
                // The close is wrapped so that a failure to close the dialog view cannot stop the
                // pending task from being cancelled below.
                DialogViewModel.Close();
            }
            catch
            {
                // ignored
            }

            _taskCompletionSource?.TrySetCanceled();
        }
    }
}
