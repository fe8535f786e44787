using System;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// A log argument whose text is built only when the line is written (ToString), so costly
    /// formatting is skipped for lines that are filtered out.
    /// </summary>
    public class LogArgumentDeferred
    {
        private readonly Func<object> _value;

        public LogArgumentDeferred(Func<object> value)
        {
            _value = value;
        }

        public override string ToString()
        {
            try
            {
                return _value?.Invoke()?.ToString() ?? string.Empty;
            }
            catch (Exception e)
            {
                return "<" + e.GetType().Name + ": " + e.Message + ">";
            }
        }
    }
}
