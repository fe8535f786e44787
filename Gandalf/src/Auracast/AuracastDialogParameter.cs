/*
 * Carries the two string keys that the Auracast error dialog looks up for its title and message
 * text.
 */
namespace Gandalf.Auracast
{
    public class AuracastDialogParameter
    {
        public string TitleUiTestId { get; set; }
        public string MessageUiTestId { get; set; }

        public AuracastDialogParameter(string titleUiTestId, string messageUiTestId)
        {
            TitleUiTestId = titleUiTestId;
            MessageUiTestId = messageUiTestId;
        }
    }
}
