namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Where the console tracker writes its lines.
    /// </summary>
    public interface IDebug
    {
        void Assert(bool condition);

        void Assert(bool condition, string message);

        void WriteLine(object value);

        void WriteLine(string message);

        void WriteLine(string format, params object[] args);

        void WriteLineIf(bool condition, string message);
    }
}
