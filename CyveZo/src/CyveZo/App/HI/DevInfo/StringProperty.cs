using System.Text;

namespace CyveZo.App.HI.DevInfo
{
	/// <summary>
	/// A device information property whose value is text (UTF-8 bytes as read from the device).
	/// </summary>
	public class StringProperty : PlatformHolder
	{
		private static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

		/// <summary>Decodes the bytes read from the device; throws when they are missing or not valid UTF-8.</summary>
		public static string GetStringFromBytes(byte[] bytes) => StrictUtf8.GetString(bytes);
	}
}
