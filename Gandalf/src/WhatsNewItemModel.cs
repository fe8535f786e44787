/*
 * Display item holding resource keys and media names, mapped from the repository's item data.
 */
namespace Gandalf
{
	public class WhatsNewItemModel
	{
		public string HeaderResourceKey { get; set; }
		public string BodyResourceKey { get; set; }
		public string Image { get; set; }
		public string Movie { get; set; }
	}
}
