/*
 * Event data for a combined receiver status change, carrying only the instrument whose data
 * triggered it.
 */
using CyveZo.App.Model;

namespace Gandalf.ReceiverInEar
{
    public class RieStatusChangedEventArgs : System.EventArgs
    {
        public IHearingInstrument HearingInstrument { get; private set; }

        public RieStatusChangedEventArgs(IHearingInstrument hearingInstrument)
        {
            HearingInstrument = hearingInstrument;
        }
    }
}
