/*
 * Creates the Auracast introductory manager for the manager framework, with no dependencies and
 * the default initialization mode. The instance is built synchronously and returned as a completed
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Common;

namespace Gandalf.Auracast
{
    public class AuracastIntroductoryManagerFactory : IManagerFactory
    {
        public async Task<object> CreateInstance()
        {
            return await Task.FromResult(new AuracastIntroductoryManager());
        }
        
        public List<Type> Dependencies => new List<Type>();

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
    }
}
