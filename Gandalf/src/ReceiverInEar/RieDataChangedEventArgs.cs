/*
 * Carries the hearing instrument whose receiver-in-ear data changed; the updater uploads the data
 * for that instrument.
 */
using CyveZo.App.Model;

namespace Gandalf.ReceiverInEar
{
    public class RieDataChangedEventArgs
    {
        public IHearingInstrument HearingInstrument { get; private set; }

        public RieDataChangedEventArgs(IHearingInstrument hearingInstrument)
        {
            HearingInstrument = hearingInstrument;
        }
    }
}
