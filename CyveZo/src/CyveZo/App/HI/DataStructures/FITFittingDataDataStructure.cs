using System;
using System.Collections.Generic;

namespace CyveZo.App.HI.DataStructures
{
	/// <summary>
	/// The fitting data stored in a hearing instrument: a sequence of custom payloads, each
	/// written as its type (one byte), its length (one byte) and its bytes. A record cut short
	/// ends the parse.
	/// </summary>
	public class FITFittingDataDataStructure
	{
		public enum CustomType : byte
		{
			None = 0,
			PURE_AND_FLEX_MODEL_INFORMATION = 1,
		}

		public FITFittingDataDataStructure(byte[] data)
		{
			var payloads = new Dictionary<CustomType, byte[]>();
			var position = 0;
			while (data != null && position + 2 <= data.Length)
			{
				var type = (CustomType)data[position];
				var length = data[position + 1];
				position += 2;
				if (position + length > data.Length)
				{
					break;
				}

				var payload = new byte[length];
				Array.Copy(data, position, payload, 0, length);
				payloads[type] = payload;
				position += length;
			}

			CustomPayloadByCustomType = payloads;
		}

		public IReadOnlyDictionary<CustomType, byte[]> CustomPayloadByCustomType { get; }
	}
}
