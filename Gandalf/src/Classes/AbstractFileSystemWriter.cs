using System;
using Persistence;
using MvvmCross;

namespace Gandalf.Classes
{
    /// <summary>
    /// Base class for accessing the application local file system.
    /// </summary>
    public abstract class AbstractFileSystemWriter
    {
        /// <summary>
        /// Lazy, eager loaded file system adapter
        /// </summary>
        protected static IFileSystemAdapter FileSystemAdapter => FileAdapterLazy.Value;

        /// <summary>
        /// The adapter is resolved from the IoC container on first use and then shared by every
        /// subclass. The container must be set up before then.
        /// </summary>
        private static readonly Lazy<IFileSystemAdapter> FileAdapterLazy = new Lazy<IFileSystemAdapter>(()
            => Mvx.IoCProvider.GetSingleton<IFileSystemAdapter>());
    }
}
