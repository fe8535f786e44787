namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Whether the encrypted user log is written, and the file it goes to. Set by the app's
    /// logging settings; read by <see cref="EncryptedLogManager"/>.
    /// </summary>
    public static class EncryptedLoggerHelper
    {
        public static volatile bool EncryptedLogEnabled;

        public static volatile string EncryptedLogPath;
    }
}
