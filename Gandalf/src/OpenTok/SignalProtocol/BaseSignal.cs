/*
 * Base for signal messages: it records the sender and a UTC creation time, and serializes the
 * whole derived object to indented JSON.
 */
using System;
using Newtonsoft.Json;

namespace Gandalf.OpenTok.SignalProtocol
{
	public class BaseSignal
	{
		public const string SENDER_APP = "app";
		public const string SENDER_FSW = "fsw";

		public string Sender { get; set; }
		public DateTime Timestamp { get; }

		public BaseSignal(string sender)
		{
			Sender = sender;
			Timestamp = DateTime.UtcNow;
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this, Formatting.Indented);
		}
	}

}
