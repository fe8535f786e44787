namespace CyveZo.App.Tracing
{
    /// <summary>
    /// Named traces of longer operations (a program change, a firmware update): started, given
    /// log lines, and finished with their duration.
    /// </summary>
    public interface ITracer
    {
        /// <summary>
        /// Starts the trace of that name, replacing a running one. A persistent trace is written
        /// to the trace folder when it finishes.
        /// </summary>
        void CreateAndStart(string name, bool persistent = false);

        /// <summary>
        /// Adds a line to the running trace; ignored when no trace of that name runs.
        /// </summary>
        void Log(string name, string message);

        void Finish(string name);
    }
}
