/*
 * Contract for a shortcut exposing its phrase and a suggested phrase.
 */
namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIShortcut
    {
        string Phrase { get; }
        string SuggestedPhrase { get; }
    }
}
