/*
 * Takes no input and returns nothing; its whole effect is a side effect.
 */
namespace Gandalf
{
    public interface IRegisterShownWhatsNewScreenUseCase
    {
        void Execute();
    }
}
