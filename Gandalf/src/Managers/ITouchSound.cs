/*
 * Contract reporting whether touch sounds are enabled.
 */
namespace Gandalf.Managers
{
    public interface ITouchSound
    {
        bool IsTouchSoundsEnabled { get; }
    }
}
