/*
 * Adapts an IMessageCentral to the IRemoteChannel contract on the RemoteFittingData data channel.
 * Sending calls central.Send and returns an already completed task. Received data reaches
 * DataReceived only when something calls GotData.
 */
using Gandalf.OpenTok.SignalProtocol;
using CyveZo.XPlatform.RemoteCommunication.Contracts;

#nullable enable

namespace Gandalf
{
    class WebRTCRemoteChannel : IRemoteChannel
    {
        private IMessageCentral central;
        public string ChannelType => DataChannel.RemoteFittingData.ToString();

        public WebRTCRemoteChannel(IMessageCentral central)
        {
            this.central = central;
        }

        internal void GotData(string? data)
        {
            DataReceived?.Invoke(this, new DataReceivedEventArgs(data));
        }

        public event System.EventHandler<DataReceivedEventArgs>? DataReceived;

        public System.Threading.Tasks.Task SendAsync(string data)
        {
            central.Send(DataChannel.RemoteFittingData, data);
            return System.Threading.Tasks.Task.FromResult((object?)null);
        }

    }

}
