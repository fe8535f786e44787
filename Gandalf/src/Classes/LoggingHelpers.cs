namespace Gandalf.Classes
{
    /// <summary>
    /// Helpers the view models import statically for their logging.
    /// </summary>
    public static class LoggingHelpers
    {
    }
}
