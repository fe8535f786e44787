using System;
using Newtonsoft.Json;

namespace Gandalf.Classes
{
    /// <summary>
    /// Base implementation of concept to store application state in the app local folder.
    /// The generic type defines the object structure used for serialization.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractCachedState<T> : AbstractFileSystemWriter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename">The name of the file where the state should be stored</param>
        protected AbstractCachedState(string filename)
        {
            // The file name is not checked here. Save and Load check it through ValidateState.
            Filename = filename;
        }

        /// <summary>
        /// The state to be serialized
        /// </summary>
        protected T Data { get; set; }

        /// <summary>
        /// The name of the file where the state should be stored
        /// </summary>
        protected string Filename { get; private set; }

        /// <summary>
        /// Serializes the state to the file with the specified file name
        /// </summary>
        public void Save()
        {
            // Validation runs before any file access, so a blank file name throws instead of
            // writing a file.
            ValidateState();
            FileSystemAdapter.WriteText(Filename, JsonConvert.SerializeObject(Data));
        }

        /// <summary>
        /// Retrieves cached data by loading and deserializing the file with the specified file name.
        /// </summary>
        public void Load()
        {
            Data = LoadCachedState();
        }

        /// <summary>
        /// Retrieves cached data by loading and deserializing the file with the specified file name.
        /// </summary>
        /// <returns></returns>
        protected T LoadCachedState()
        {
            ValidateState();
            var text = FileSystemAdapter.ReadText(Filename);
            // A missing or empty file yields default(T), which is null for reference types, so
            // callers must handle that.
            var value = default(T);            
            if (!string.IsNullOrEmpty(text)) 
            {
                // Unlike the item cache, malformed JSON is not caught here, and the exception
                // reaches the caller.
                value = JsonConvert.DeserializeObject<T>(text);
            }
            return value;
        }

        /// <summary>
        /// Ensures that the state is in a valid (non-corrupt) state. 
        /// </summary>
        protected virtual void ValidateState()
        {
            if (string.IsNullOrWhiteSpace(Filename))
            {
                throw new InvalidOperationException("Invalid configuration of the cache: The file name cannot be null, empty, or white-space");
            }
        }
    }
}
