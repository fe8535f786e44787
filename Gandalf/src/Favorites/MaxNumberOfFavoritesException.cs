using System;

namespace Gandalf.Favorites
{
    /// <summary>
    /// Thrown when a favourite is added while the maximum number of favourites is stored.
    /// </summary>
    public class MaxNumberOfFavoritesException : Exception
    {
        public MaxNumberOfFavoritesException(string message) : base(message)
        {
        }
    }
}
