using Persistence;

namespace Gandalf.Classes
{
    /// <summary>
    /// The side of the instrument a bimodal user has locked in to, or Unknown when none is.
    /// </summary>
    public enum BimodalSide
    {
        Unknown = 0,
        Left = 1,
        Right = 2,
    }

    public static class BimodalPersistenceExtensions
    {
        private const string KeyBimodalLockedIn = "settings.bimodal.locked.in";

        /// <summary>
        /// The locked-in side stored in the user settings; Unknown when never set.
        /// </summary>
        public static BimodalSide BimodalLockedIn(this IPersistenceManager persistenceManager) =>
            (BimodalSide)persistenceManager.GetUserSettingAsInt(KeyBimodalLockedIn);

        public static bool UsesLockedInInstrument(this IPersistenceManager persistenceManager) =>
            persistenceManager.BimodalLockedIn() != BimodalSide.Unknown;
    }
}
