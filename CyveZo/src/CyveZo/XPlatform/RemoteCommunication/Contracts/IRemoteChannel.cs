using System;
using System.Threading.Tasks;

namespace CyveZo.XPlatform.RemoteCommunication.Contracts
{
    /// <summary>
    /// A text channel to the remote party (for example the fitting software over a call).
    /// </summary>
    public interface IRemoteChannel
    {
        string ChannelType { get; }

        event EventHandler<DataReceivedEventArgs> DataReceived;

        Task SendAsync(string data);
    }

    public class DataReceivedEventArgs : EventArgs
    {
        public DataReceivedEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; }
    }

    /// <summary>
    /// Turns remote messages into the channel's text and back.
    /// </summary>
    public interface IRemoteCommunicationSerializer
    {
        string Serialize(Domain.RemoteMessage message);

        Domain.RemoteMessage Deserialize(string data);
    }
}
