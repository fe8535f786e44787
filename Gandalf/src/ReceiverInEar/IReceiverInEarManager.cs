/*
 * Contract for a manager that keeps a Rie status for each of two hearing instruments and one
 * current status. It lets callers record an error for one instrument from a ReceiverStatus and
 * raises events when the status or the data changes.
 */
using System;
using System.ComponentModel;
using Gandalf.Classes;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.HardwareExtensions;

namespace Gandalf.ReceiverInEar
{
    public interface IReceiverInEarManager
    {
        RieStatus CurrentRieStatus { get; }
        event EventHandler<RieStatusChangedEventArgs> RieStatusChanged;
        event EventHandler<RieDataChangedEventArgs> RieDataChanged;
        IHearingInstrument HiLeft { get; }
        IHearingInstrument HiRight { get; }
        RieStatus LeftRieStatus { get; }
        RieStatus RightRieStatus { get; }
        void SetRieErrorStatusForInstrument(ReceiverStatus receiverStatus, IHearingInstrument hearingInstrument);
        RieErrorState BoolToRieState(bool isOK);
    }
}
