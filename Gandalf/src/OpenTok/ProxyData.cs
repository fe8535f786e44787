/*
 * Bridges a remote-fitting command channel onto the signal protocol, with each command and its
 * bytes carried as one JSON ProxyData object. SendCommand serializes outgoing commands into a
 * receiver built for the RemoteFittingData channel. That receiver's incoming messages are parsed
 * back and raised through OnData. The connection state is fixed, so connect, disconnect and listen
 * calls do nothing.
 */
using System;
using Newtonsoft.Json;

namespace Gandalf.OpenTok
{
	public class ProxyData
	{
		[JsonProperty("command")]
		public string Command { get; set; }

		/// <summary>
		/// Newtonsoft.Json writes a byte array as a base64 string, so payloads fit in a text
		/// message.
		/// </summary>
		[JsonProperty("data")]
		public byte[] Data { get; set; }
	}

	class SignalProxyConnection : CyveZo.App.BLE.Remote.IBLERemoteChannel
	{
		private static readonly CyveZo.App.Common.Logging.ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<SignalProxyConnection>();

		public CyveZo.App.BLE.Remote.ManagerState State { get { return CyveZo.App.BLE.Remote.ManagerState.CONNECTED; } }

		/// <summary>
		/// Handlers are discarded on add, so subscribers never hear of a state change; the State
		/// above never changes either.
		/// </summary>
		public event CyveZo.App.BLE.Remote.ManagerStateChanged OnManagerStateChanged { add { } remove { } }

		public event CyveZo.App.BLE.Remote.BLEManagerData OnData;

		public SignalProtocol.IMessageCentral MessageCentral;
		private readonly SignalProtocol.IMessageReceiver BleMessageReceiver;

		public SignalProxyConnection(SignalProtocol.IMessageCentral messageCentral)
		{
			MessageCentral = messageCentral;

			BleMessageReceiver = new SignalProtocol.MessageReceiver(SignalProtocol.DataChannel.RemoteFittingData);
			BleMessageReceiver.OnMessageReceived += MessageReceiverBLE_OnMessageReceived;
		}

		private void MessageReceiverBLE_OnMessageReceived(string message)
		{
			ProxyData pd = JsonConvert.DeserializeObject<ProxyData>(message);
			// A null Data is logged as an empty array, while OnData still receives the null.
			logger.Debug("> {0} {1}", pd.Command, new CyveZo.App.Common.Logging.LogArgumentDeferred(() => BitConverter.ToString(pd.Data ?? new byte[] { })));
			OnData?.Invoke(pd.Command, pd.Data);
		}

		public System.Threading.Tasks.Task Connect(string ip, int port = 8080)
		{
			return System.Threading.Tasks.Task.FromResult<object>(null);
		}

		public void Disconnect()
		{
		}

		public void SendCommand(string command, byte[] payload = null)
		{
			BleMessageReceiver.Send(JsonConvert.SerializeObject(new ProxyData() { Command = command, Data = payload }));
		}

		public void StartListening(string ip, int port = 8080)
		{
		}
		public void StopListening()
		{
		}
	}
}
