using System;
using System.IO;
using System.Threading.Tasks;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// A connection-oriented L2CAP channel to a device, used as a pair of streams.
    /// </summary>
    public interface IBLEL2CAPChannel
    {
        int PSM { get; }

        Task<Stream> OpenInputStream();

        Task<Stream> OpenOutputStream();
    }

    public class L2CAPChannelAcceptedArgs : EventArgs
    {
        public L2CAPChannelAcceptedArgs(IBLEL2CAPChannel channel)
        {
            Channel = channel;
        }

        public IBLEL2CAPChannel Channel { get; }
    }
}
