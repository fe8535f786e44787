using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Creates the one instance of a manager for <see cref="Singleton"/>. Dependencies lists the
    /// managers to create first (null for none).
    /// </summary>
    public interface IManagerFactory
    {
        Task<object> CreateInstance();

        List<Type> Dependencies { get; }

        ManagerInitializationMode InitializationMode { get; }
    }
}
