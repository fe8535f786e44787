/*
 * Caches a broadcast code per Bluetooth address, both as byte arrays, with insert-or-update,
 * invalidate and lookup operations.
 */
namespace Gandalf.Auracast;

public interface IAuracastPasswordCache
{
    void InsertOrUpdateCache(byte[] bluetoothAddress, byte[] broadcastCode);

    void InvalidateCache(byte[] bluetoothAddress);

    byte[] TryGetFromCache(byte[] bluetoothAddress);
}
