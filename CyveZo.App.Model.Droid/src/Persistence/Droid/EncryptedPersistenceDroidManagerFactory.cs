using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using CyveZo.App.Common;

namespace Persistence.Droid
{
    /// <summary>
    /// Creates the persistence manager of the app's encrypted preferences: a settings file in
    /// the app's files folder. Its migration takes over the plain preferences kept beside it.
    /// </summary>
    public class EncryptedPersistenceDroidManagerFactory : IManagerFactory, ICreator<object>
    {
        public const string EncryptedPreferencesFileName = "encrypted_preferences.json";

        private readonly Context _context;

        public EncryptedPersistenceDroidManagerFactory(Context context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public Task<object> CreateInstance()
        {
            var folder = _context.FilesDir.AbsolutePath;
            return Task.FromResult<object>(new PersistenceManager(folder, EncryptedPreferencesFileName));
        }

        public List<Type> Dependencies => null;

        public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
    }
}
