/*
 * CanSendDHR is a synchronous check alongside the asynchronous SendDHRAsync for one hearing
 * instrument.
 */
using System.Threading.Tasks;
using CyveZo.App.Model;

namespace Gandalf
{
    public interface IDHRManager
    {
        Task SendDHRAsync(IHearingInstrument hearingInstrument);

        bool CanSendDHR(IHearingInstrument hearingInstrument);
    }
}
