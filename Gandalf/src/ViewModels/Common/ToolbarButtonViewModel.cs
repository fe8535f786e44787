/*
 * Toolbar button adding plain alignment and button-type settings that raise no change
 * notifications.
 */
namespace Gandalf.ViewModels.Common
{
    public class ToolbarButtonViewModel : ButtonViewModel
    {
        public Alignment HorizontalAlignment { get; set; }
        public ToolbarButtonType ButtonType { get; set; }
        public Alignment IconHorizontalAlignment { get; set; }
    }
}
