/*
 * Reports whether the current hearing system is streaming by checking the selected program of each
 * connected hearing instrument.
 */
using Gandalf.ROS;
namespace Gandalf
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using CyveZo.App.Common;
    using CyveZo.App.Model;

    public class StreamingModeChecker : IStreamingModeChecker
    {
        public async Task<bool> IsInStreamingModeAsync()
        {
            var hearingModel = await Singleton.Get<IHearingModel>();

            var hearingInstruments = hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().ToArray();

            // Returns true on the first instrument whose program is streaming or automatic, and
            // false when none matches or no instrument is connected.
            foreach (var hearingInstrument in hearingInstruments)
            {
                var program = hearingInstrument.SelectedProgram;
                if (program.IsStreamingProgram || program.IsAutoProgram)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
