/*
 * Sends DHR data for an instrument and exposes a List of DHRModel that callers can modify.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Model;

namespace Gandalf
{
    public interface IDHRRepository
    {

        Task SendDRHData(IHearingInstrument hearingInstrument);

        List<DHRModel> DHRModelList { get; }
    }
}
