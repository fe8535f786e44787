using System;
using System.IO;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Writes log lines from the given level up, encrypted one per line, to the encrypted user
    /// log file while <see cref="EncryptedLoggerHelper"/> has it enabled.
    /// </summary>
    public class EncryptedLogManager : ILogManager
    {
        private static readonly object FileSync = new object();

        private readonly LogLevel _minimumLevel;
        private readonly LogsEncrypter _encrypter;

        public EncryptedLogManager(LogLevel minimumLevel, LogsEncrypter encrypter)
        {
            _minimumLevel = minimumLevel;
            _encrypter = encrypter ?? throw new ArgumentNullException(nameof(encrypter));
        }

        public ILogger GetLogger(Type type) => new EncryptedLogger(type?.FullName, _minimumLevel, this);

        public ILogger GetLogger<T>() => GetLogger(typeof(T));

        private void Append(string line)
        {
            var path = EncryptedLoggerHelper.EncryptedLogPath;
            if (!EncryptedLoggerHelper.EncryptedLogEnabled || string.IsNullOrEmpty(path))
                return;

            var encrypted = _encrypter.Encrypt(line);
            lock (FileSync)
            {
                File.AppendAllText(path, encrypted + Environment.NewLine);
            }
        }

        private class EncryptedLogger : TextLogger
        {
            private readonly EncryptedLogManager _owner;

            public EncryptedLogger(string name, LogLevel minimumLevel, EncryptedLogManager owner) : base(name, minimumLevel)
            {
                _owner = owner;
            }

            protected override void Write(LogLevel level, string line)
            {
                try
                {
                    _owner.Append(line);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is dropped; logging never breaks the app.
                }
            }
        }
    }
}
