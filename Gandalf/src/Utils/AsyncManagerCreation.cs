/*
 * Adapts a Create delegate into a manager factory. Each CreateInstance call invokes the delegate
 * and returns its task, with no declared dependencies and the default initialization mode.
 */
namespace Gandalf.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CyveZo.App.Common;

    public class AsyncManagerCreation: IManagerFactory, ICreator<object>
    {
        private readonly Create _createCall;

        public AsyncManagerCreation(Create createCall)
        {
            _createCall = createCall ?? throw new ArgumentNullException(nameof(createCall));
        }

        public Task<object> CreateInstance()
        {
            return _createCall();
        }

        public List<Type> Dependencies => null;

        public ManagerInitializationMode InitializationMode => default(ManagerInitializationMode);
    }
}
