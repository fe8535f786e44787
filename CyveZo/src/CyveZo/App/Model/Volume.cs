/*
 * Keeps a volume level together with a defined flag, so the zero-filled default stays undefined
 * while level 0 can still be set; a level becomes defined through the constructor or the setter.
 */
using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A volume step of a hearing instrument with its mute state. The default value is undefined
	/// until a level is set.
	/// </summary>
	public struct Volume : IEquatable<Volume>
	{
		private byte _currentVolume;
		/// <summary>
		/// False in the default value, which is what tells Undefined apart from a set level of 0.
		/// </summary>
		private bool _defined;

		public Volume(byte currentVolume, bool muted = false)
		{
			_currentVolume = currentVolume;
			_defined = true;
			Muted = muted;
		}

		public static Volume Undefined => default;

		public byte CurrentVolume
		{
			get => _currentVolume;
			set
			{
				_currentVolume = value;
				_defined = true;
			}
		}

		/// <summary>
		/// Setting Muted alone leaves an undefined volume undefined.
		/// </summary>
		public bool Muted { get; set; }

		public bool IsUndefined() => !_defined;

		/// <summary>
		/// Undefined never equals new Volume(0), though both hold level 0.
		/// </summary>
		public bool Equals(Volume other) => _defined == other._defined && _currentVolume == other._currentVolume && Muted == other.Muted;

		public override bool Equals(object obj) => obj is Volume other && Equals(other);

		public override int GetHashCode() => HashCode.Combine(_defined, _currentVolume, Muted);

		public static bool operator ==(Volume left, Volume right) => left.Equals(right);

		public static bool operator !=(Volume left, Volume right) => !left.Equals(right);

		/// <summary>
		/// For example, new Volume(5, true) gives "5 (muted)".
		/// </summary>
		public override string ToString() => _defined ? $"{_currentVolume}{(Muted ? " (muted)" : string.Empty)}" : "undefined";
	}
}
