/*
 * Supplies a new Android AppStateManager inside an already completed task, declares no
 * dependencies and asks for eager initialization.
 */
using Android.OS;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers.AppStateManager;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace CyveZo.App.Model.Droid.Managers
{
    public class AppStateManagerFactory : IManagerFactory
    {
        #region IManagerFactory

        public System.Threading.Tasks.Task<object> CreateInstance() => Task.FromResult((object)new AppStateManager());
        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<Type> Dependencies => null;

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.EAGER;

        #endregion
    }
}
