/*
 * Marks a cached item with a settable flag saying whether it is new.
 */
namespace Gandalf.Classes;

public interface ICacheItem
{
    bool IsNew { get; set; }
}
