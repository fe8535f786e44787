/*
 * Produces a SessionIDs value from no input.
 */
namespace Gandalf
{
    public interface ISessionIDsGenerator
    {
        SessionIDs GenerateIDs();
    }
}
