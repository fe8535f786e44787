/*
 * Takes a replacement value of type T and returns a T result.
 */
namespace Gandalf.Classes;

public interface IReplacementHandler<T>
{
    T Replace(T replacement);
}
