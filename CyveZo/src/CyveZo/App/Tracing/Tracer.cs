/*
 * Runs named traces in memory. CreateAndStart opens a trace with its own stopwatch, and Log
 * appends timestamped lines to it. Finish removes it, stops the clock and, when it is persistent
 * and a folder is set, writes a text file with a start header, all lines and the total duration.
 * Every step also goes to the logger. The dictionary is guarded by _sync, while slow work such as
 * file writing runs outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Tracing
{
    /// <summary>
    /// Keeps the running traces in memory. Each line and the finish go to the log; a persistent
    /// trace is also written, with its lines and duration, to a file in the trace folder.
    /// </summary>
    public class Tracer : ITracer
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<Tracer>();

        private readonly object _sync = new object();
        private readonly string _folder;
        private readonly Dictionary<string, Trace> _traces = new Dictionary<string, Trace>();

        /// <param name="folder">Where persistent traces are written; null or empty writes none.</param>
        public Tracer(string folder)
        {
            _folder = folder;
        }

        public void CreateAndStart(string name, bool persistent = false)
        {
            lock (_sync)
            {
                // Starting a name that is already running replaces it, dropping its lines and
                // restarting its clock.
                _traces[name] = new Trace(persistent);
            }
            Logger.Debug("Trace {0} started", name);
        }

        public void Log(string name, string message)
        {
            lock (_sync)
            {
                // Lines for a name that was never started or has already finished are ignored and
                // not logged.
                if (!_traces.TryGetValue(name, out var trace))
                    return;
                // Example: a message logged 412 ms after start is stored with 412 right-aligned in
                // eight characters, followed by " ms" and the message.
                trace.Lines.Add(string.Format(CultureInfo.InvariantCulture, "{0,8} ms {1}", trace.Watch.ElapsedMilliseconds, message));
            }
            Logger.Trace("Trace {0}: {1}", name, message);
        }

        public void Finish(string name)
        {
            Trace trace;
            lock (_sync)
            {
                // Removing under the lock means only one Finish call gets the trace, and a second
                // call for the same name returns quietly.
                if (!_traces.Remove(name, out trace))
                    return;
            }

            trace.Watch.Stop();
            Logger.Debug("Trace {0} finished after {1} ms", name, trace.Watch.ElapsedMilliseconds);

            // A non-persistent trace ends with the log line only.
            if (trace.Persistent && !string.IsNullOrEmpty(_folder))
            {
                try
                {
                    Directory.CreateDirectory(_folder);
                    var text = new StringBuilder();
                    // The round-trip "o" format keeps the full start time for the file header.
                    text.AppendLine(name + " started " + trace.Started.ToString("o", CultureInfo.InvariantCulture));
                    trace.Lines.ForEach(l => text.AppendLine(l));
                    text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0,8} ms finished", trace.Watch.ElapsedMilliseconds));
                    // Slashes become underscores so the name forms a single file name. The start
                    // time to the second is appended, so two runs of one name normally get
                    // separate files.
                    var fileName = name.Replace('/', '_') + "_" + trace.Started.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".txt";
                    File.WriteAllText(Path.Combine(_folder, fileName), text.ToString());
                }
                catch (IOException e)
                {
                    // A failed write is only logged as a warning, and the trace has already been
                    // removed either way.
                    Logger.Warn(e, "Trace {0} could not be written", name);
                }
            }
        }

        private class Trace
        {
            public Trace(bool persistent)
            {
                Persistent = persistent;
                // Started holds wall-clock time for the header and file name, while Watch measures
                // the elapsed time used in lines and the duration.
                Started = DateTime.Now;
                Watch = Stopwatch.StartNew();
            }

            public bool Persistent { get; }
            public DateTime Started { get; }
            public Stopwatch Watch { get; }
            public List<string> Lines { get; } = new List<string>();
        }
    }
}
