/*
 * Gives an item a settable identifier of any type T.
 */
namespace Gandalf.Classes;

public interface INavigationStateManagerItem<T>
{
    T Id { get; set; }
}
