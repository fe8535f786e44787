/*
 * Sends messages to a wearable and handles the messages that come back, using an IDeviceProtocol
 * to pack and unpack them. Action messages go out at once if the connection is ready and are
 * dropped if it is not. Model updates, unless forced, are merged into one pending message, and a
 * timer is started for it. When the timer fires, the code moves to the main thread and sends the
 * merged message once the session is ready, retrying until then. Incoming model updates are
 * applied to the current hearing system, and incoming actions either send back a full model or
 * reset the instruments. MessageTypeExtensions converts MessageType values to and from their
 * string form.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;

using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.Wearables {
    public abstract class ConnectionManager
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConnectionManager>();

        private IDeviceProtocol deviceProtocol;

        /// <summary>
        /// Holds the merged model update waiting to be sent; it is null when nothing is pending.
        /// </summary>
        Message pendingMessage;
        /// <summary>
        /// Once a CompleteModel has been merged in, this stays CompleteModel until the pending
        /// message is cleared.
        /// </summary>
        MessageType pendingMessageType;
        /// <summary>
        /// Not null while a send is scheduled, so that only one timer is active at a time.
        /// </summary>
        SimpleTimer timer;

        public abstract DeviceSession GetSession ();
		public abstract bool ConnectionIsReady ();

		public abstract void SendMessage (Message message);
        public abstract void SendMessageForActionType (ActionCode code, bool forceSend = false);

		protected ConnectionManager ()
        {
            // Blocks until the singleton protocol is resolved, so deviceProtocol is set before any
            // subclass code runs.
            Task<IDeviceProtocol> getInstance = Singleton.Get<IDeviceProtocol>();
            getInstance.Wait();
            deviceProtocol = getInstance.Result;
        }
		
		public void SubmitMessage (Message message, MessageType type, bool forceSend = false)
		{
			if (type == MessageType.PartialModel || type == MessageType.CompleteModel) {
				// With forceSend, a model update skips the buffer and is sent at once, or dropped
				// just like an action.
				if (!forceSend) { // If the message is a model update which we want to buffer, then buffer it
					AddPendingMessage (message, type);
					return;
				}
			}

			// A message that is not buffered is never retried: if the connection is not ready it
			// is only traced and then lost.
			if (this.ConnectionIsReady ()) {
                Message packedMessage = this.deviceProtocol.PackMessage(message, type);
				this.SendMessage (packedMessage);
			} else {
				ConnectionManager.logger.Trace ("Connection to the Wearable Is Not Ready; Message dropped!\n{0}", message);
			}
		}
		
		public void HandleMessage (Message message)
		{
            var timestamp = deviceProtocol.TimeStampFromMessage(message);
            var type = deviceProtocol.TypeFromMessage(message);
            var content = deviceProtocol.ContentFromMessage(message);


            // Messages of Unknown type or with null content are ignored.
            if (type != MessageType.Unknown && content != null)
            {				
				switch (type) {
					case MessageType.CompleteModel:
                    case MessageType.PartialModel:
                        this.HandleModelUpdateMessageUsingContent(content, timestamp);
						break;
					case MessageType.Action:
						this.HandleActionMessage (content);
						break;
					default:
						// Ignore unknown messages
						break;

				}
			}			
		}

        private void HandleModelUpdateMessageUsingContent(Message content, double timeStamp)
        {
            var hearingModel = Mvx.IoCProvider.GetSingleton<CyveZo.App.Model.IHearingModel>();

            var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
            // The timestamp read from the message is not passed on; -1 is passed in its place.
            modelMapper.UpdateModelFromMessage(content, -1);
        }

        private void HandleActionMessage (Message content)
		{
            var code = ActionCode.ActionCodeFromRawValue(content.GetInt(ModelKey.ActionCode));

            // Codes are matched by reference, so only the exact ActionCode instances returned by
            // ActionCodeFromRawValue will match.
            if (ReferenceEquals(code, ActionCode.RequestModel))
            {
                // Wearable requests a full model
                this.SendFullModelMessage();
            }
            else if (ReferenceEquals(code, ActionCode.ResetAdvancedFeatures)) {
				this.ResetAdvancedFeatures ();
			}
		}

        // Message buffering

        void AddPendingMessage (Message message, MessageType type)
		{
			// For example, partial, then complete, then partial leaves all three contents appended
			// and the type set to CompleteModel.
			if (this.pendingMessage == null) {
				this.pendingMessage = message;
				this.pendingMessageType = type;
			} else {
				this.pendingMessage.Append (message);
				// Any complete model message will overwrite everything
				if (this.pendingMessageType != MessageType.CompleteModel) {
					this.pendingMessageType = type;
				}
			}
			this.SchedulePendingMessageSend ();
		}

		void SchedulePendingMessageSend ()
		{
			if (this.timer == null) {
				// A timer that already exists is not restarted, so every update that arrives
				// before it fires goes out in one message.
				this.timer = new SimpleTimer (this.OnTimedEvent, null, 200);
            }
        }

		void OnTimedEvent (object source)
		{
            // Moves the send onto the main thread, so the pending state is read and cleared there.
            Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() => { this.SubmitPendingMessageSend(); }, true);
        }

		void SubmitPendingMessageSend ()
		{
            var session = this.GetSession ();
			// Stop further execution of this timer.
            timer.Dispose();
            timer = null;

            // Readiness is checked on the session from GetSession, not through ConnectionIsReady.
            if (session != null && session.IsReady ()) {
                Message packedMessage = this.deviceProtocol.PackMessage(this.pendingMessage, this.pendingMessageType);
				session.SendMessage (packedMessage);

				this.ClearPendingMessage ();
			} else {
				this.SchedulePendingMessageSend ();
			}
		}

		void ClearPendingMessage ()
		{
			this.pendingMessage = null;
			this.pendingMessageType = MessageType.Unknown;
		}

		// Specific messages

		void SendFullModelMessage ()
		{
            var modelMapper = new ModelMapper(Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem);
            var message = modelMapper.BuildCompleteModelMessage();

            // This is not forced, so the full model waits in the buffer and goes out when the
            // timer fires.
            this.SubmitMessage (message, MessageType.CompleteModel);
		}

		void ResetAdvancedFeatures ()
		{
            foreach (var instrument in Mvx.IoCProvider.GetSingleton<CyveZo.App.Model.IHearingModel>().CurrentHearingSystem.GetConnectedHearingInstruments())
			{
                instrument.ResetSelectedProgramToFittedValues(true);
            }
		}
	}

    public static class MessageTypeExtensions
    {
        private static string MessageTypeCompleteModelString = "complete";
        private static string MessageTypePartialModelString = "partial";
        private static string MessageTypeActionString = "action";
        private static string MessageTypeUnknownString = "";

        /// <summary>
        /// Any value not handled by a case maps to "", the same string as Unknown.
        /// </summary>
        public static string StringRepresentation(this MessageType type)
        {
            switch (type)
            {
                case MessageType.CompleteModel:
                    return MessageTypeCompleteModelString;
                case MessageType.PartialModel:
                    return MessageTypePartialModelString;
                case MessageType.Action:
                    return MessageTypeActionString;
                case MessageType.Unknown:
                    return MessageTypeUnknownString;
                default:
                    return "";
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "Complete", "", null and any other string all
        /// give Unknown.
        /// </summary>
        public static MessageType MessageTypeFromString(string str)
        {
            if (str == null) return MessageType.Unknown;
            if (str.Equals(MessageTypeCompleteModelString)) return MessageType.CompleteModel;
            if (str.Equals(MessageTypePartialModelString)) return MessageType.PartialModel;
            if (str.Equals(MessageTypeActionString)) return MessageType.Action;
            return MessageType.Unknown;
        }
    }
}
