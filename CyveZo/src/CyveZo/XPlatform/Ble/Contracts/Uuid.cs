/*
 * Value type that wraps a Guid as a Bluetooth UUID. Equality and hashing come from the Guid, so
 * two instances built from the same text compare equal and work as the same dictionary key.
 */
using System;

namespace CyveZo.XPlatform.Ble.Contracts
{
    /// <summary>
    /// A Bluetooth UUID; two are equal when their values are.
    /// </summary>
    public readonly struct Uuid : IEquatable<Uuid>
    {
        public Uuid(Guid value)
        {
            Value = value;
        }

        /// <summary>
        /// Guid.Parse throws on null or malformed text, so a bad UUID string fails here at
        /// construction rather than later.
        /// </summary>
        public Uuid(string value) : this(Guid.Parse(value))
        {
        }

        public Guid Value { get; }

        public bool Equals(Uuid other) => Value.Equals(other.Value);

        public override bool Equals(object obj) => obj is Uuid other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public static bool operator ==(Uuid left, Uuid right) => left.Equals(right);

        public static bool operator !=(Uuid left, Uuid right) => !left.Equals(right);

        public override string ToString() => Value.ToString();
    }
}
