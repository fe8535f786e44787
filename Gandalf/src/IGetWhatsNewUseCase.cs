/*
 * Synchronous use case returning a WhatsNewModel from no arguments.
 */
namespace Gandalf
{
    public interface IGetWhatsNewUseCase
    {
        WhatsNewModel Execute();
    }
}
