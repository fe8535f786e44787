using System;

namespace CyveZo.App.Common.Extensions
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// Runs the action when the value is true (e.g. the result of a SetProperty that changed
        /// the value); returns the value.
        /// </summary>
        public static bool OnTrue(this bool value, Action action)
        {
            if (value)
                action?.Invoke();
            return value;
        }
    }
}
