/*
 * Keeps Auracast broadcast codes in memory, one per Bluetooth address. Keys are compared with
 * ByteArrayComparer rather than by the array reference a dictionary would use by default.
 */
using System.Collections.Concurrent;
using CyveZo.App.Common.Comparers;

namespace Gandalf.Auracast
{
    public class AuracastPasswordCache : IAuracastPasswordCache
    {
        private readonly ConcurrentDictionary<byte[], byte[]> _auracastPasswordCache;

        public AuracastPasswordCache()
        {
            _auracastPasswordCache = new ConcurrentDictionary<byte[], byte[]>(new ByteArrayComparer());
        }
        
        /// <summary>
        /// Overwrites the code when the address is already present and adds it otherwise, so each
        /// address holds at most one code.
        /// </summary>
        public void InsertOrUpdateCache(byte[] bluetoothAddress, byte[] broadcastCode)
        {
            if (_auracastPasswordCache.ContainsKey(bluetoothAddress))
            {
                _auracastPasswordCache[bluetoothAddress] = broadcastCode;
                return;
            }

            _auracastPasswordCache.TryAdd(bluetoothAddress, broadcastCode);
        }

        /// <summary>
        /// Removing an address that is not cached does nothing.
        /// </summary>
        public void InvalidateCache(byte[] bluetoothAddress)
        {
            if (_auracastPasswordCache.ContainsKey(bluetoothAddress))
            {
                _auracastPasswordCache.TryRemove(bluetoothAddress, out var _);
            }
        }

        /// <summary>
        /// Returns null, rather than throwing, when no code is cached for the address.
        /// </summary>
        public byte[] TryGetFromCache(byte[] bluetoothAddress)
        {
            if (_auracastPasswordCache.TryGetValue(bluetoothAddress, out var broadcastCode))
            {
                return broadcastCode;
            }
            return null;
        }
    }
}
