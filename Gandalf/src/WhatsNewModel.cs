/*
 * Result of GetWhatsNewUseCase: the items, plus whether to show or force the screen.
 */
namespace Gandalf
{
	public class WhatsNewModel
	{
		public bool ForceWhatsNew { get; set; }
		public WhatsNewItemModel[] WhatsNewItems { get; set; }
		public bool ShowWhatsNew { get; set; }
	}
}
