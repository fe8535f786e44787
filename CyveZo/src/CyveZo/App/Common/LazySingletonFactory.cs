using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Manager factory over a create function, run on the first Get; no dependencies.
    /// </summary>
    public class LazySingletonFactory : IManagerFactory, ICreator<object>
    {
        private readonly Func<object> _create;

        public LazySingletonFactory(Func<object> create)
        {
            _create = create ?? throw new ArgumentNullException(nameof(create));
        }

        public Task<object> CreateInstance()
        {
            return Task.FromResult(_create());
        }

        public List<Type> Dependencies => null;

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
    }
}
