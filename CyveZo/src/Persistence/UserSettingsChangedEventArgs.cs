using System;

namespace Persistence
{
    public class UserSettingsChangedEventArgs : EventArgs
    {
        public UserSettingsChangedEventArgs(string preferenceName, object value, bool isDeleted)
        {
            PreferenceName = preferenceName;
            Value = value;
            IsDeleted = isDeleted;
        }

        public string PreferenceName { get; }

        /// <summary>
        /// The new value; null when the setting was deleted.
        /// </summary>
        public object Value { get; }

        public bool IsDeleted { get; }
    }
}
