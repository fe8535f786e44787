namespace Gandalf.Consent.Proxy
{
    /// <summary>
    /// Utility class used by TestObjects.
    /// Represents a base class for testing factories which load, cache, and provide data from prepolulated JSON data files
    /// </summary>
    public abstract class DataFileTestBase
    {
        /// <summary>
        /// One static instance is shared by every derived factory, so it holds no per-test state.
        /// </summary>
        protected static readonly JsonSerializerForTests DefaultSerializer = new JsonSerializerForTests();

        /// <summary>
        /// Derived factories name the folder their JSON data files are read from.
        /// </summary>
        protected abstract string DataSubfolder {get; set;}
    }
}
