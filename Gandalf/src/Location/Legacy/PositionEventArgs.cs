/*
 * Event data holding a Position; the constructor throws ArgumentNullException for a null position.
 */
using System;

namespace Gandalf.Location.Legacy
{
	public class PositionEventArgs : EventArgs
	{
		public PositionEventArgs(Position position)
		{
			if (position == null)
			{
				throw new ArgumentNullException("position");
			}

			this.Position = position;
		}

		public Position Position { get; private set; }
	}
}
