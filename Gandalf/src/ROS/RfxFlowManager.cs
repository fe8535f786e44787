/*
 * Tracks flow state per Guid for ongoing RFX installs and decides whether the streamer program
 * must be left before an install.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.UpdatesAndRequests;

namespace Gandalf.ROS
{
    public class RfxFlowManager : NavigationStateManager<Guid, RfxFlowStateData>
    {
        public static UpdatesAndRequestsViewModel? RfxListViewModel { get; set; }
        public bool HasOngoingInstallations => Items.Count > 0;

        public void Clear()
        {
            this.Items.Clear();
        }

        public static async Task<bool> CheckIfMustExitStreamerProgramAsync(RfxFlowAction action)
        {
            IStreamingModeChecker streamingModeChecker = new StreamingModeChecker();

            // The action pattern is tested first, so the streaming check runs only for the two
            // after-streamer actions; any other action returns false.
            return action is RfxFlowAction.InstallRfxAfterStreamer or RfxFlowAction.InstallRsrAfterStreamer && await streamingModeChecker.IsInStreamingModeAsync();
        }
    }
}
