/*
 * An interface with no members, so it serves only as a type to declare or register.
 */
namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIAssistantController
    {
    }
}
