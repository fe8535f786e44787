/*
 * Carries a status text with progress and ear side, and lets callers read the text as an
 * ActionInfoType name.
 */
using System;
using Newtonsoft.Json;
using CyveZo.XPlatform.Common;

namespace Gandalf.OpenTok.SignalProtocol
{
	/// <summary>
	/// App UI sent to FSW
	/// </summary>
	public class ActionInfoMessage : BaseSignal
	{
		public string Message { get; set; }
		public double Progress { get; set; }

		public EarSide EarSide { get; set; }

		public ActionInfoMessage(string senderName, string message) : base(senderName)
		{
			Message = message;
		}

		public override string ToString()
		{
			return $"{base.ToString()} | {nameof(Message)}: {Message} | {nameof(EarSide)}: {EarSide} | {nameof(Progress)}: {Progress}";
		}

		[JsonIgnore]
		public ActionInfoType MessageAsActionInfoType
		{
			get
			{
				// TryParse also accepts numeric text, so "99" parses even when no member has that
				// value; IsDefined rejects it. A null or unmatched Message fails the test and
				// reaches the throw below.
				if (Enum.TryParse<ActionInfoType>(Message, out ActionInfoType enumValue)
				&& Enum.IsDefined(typeof(ActionInfoType), enumValue))
				{
					return enumValue;
				}
				throw new Exception($"{nameof(MessageAsActionInfoType)}: {Message} is not defined.");
			}
		}
		/// <summary>
		/// Same test as the getter, but returns false where the getter throws.
		/// </summary>
		[JsonIgnore]
		public bool MessageIsActionInfoType =>
			Enum.TryParse<ActionInfoType>(Message, out ActionInfoType enumValue)
				&& Enum.IsDefined(typeof(ActionInfoType), enumValue);
	}
}
