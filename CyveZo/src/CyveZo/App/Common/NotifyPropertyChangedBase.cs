using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Raises PropertyChanged for its properties. Between BeginUpdating and EndUpdating the
    /// notifications of every such object are held back, and at the end each changed property is
    /// raised once.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        private static readonly object BatchSync = new object();
        private static int _updating;
        private static readonly List<KeyValuePair<NotifyPropertyChangedBase, string>> Held = new List<KeyValuePair<NotifyPropertyChangedBase, string>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public static void BeginUpdating()
        {
            lock (BatchSync)
            {
                _updating++;
            }
        }

        /// <summary>
        /// Ends one BeginUpdating; when the last one ends, the held notifications are raised.
        /// </summary>
        public static void EndUpdating()
        {
            List<KeyValuePair<NotifyPropertyChangedBase, string>> release;
            lock (BatchSync)
            {
                if (_updating == 0 || --_updating > 0)
                    return;
                release = new List<KeyValuePair<NotifyPropertyChangedBase, string>>(Held);
                Held.Clear();
            }

            foreach (var item in release)
                item.Key.Raise(item.Value);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(PropertyUtility.GetPropertyName(property));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            lock (BatchSync)
            {
                if (_updating > 0)
                {
                    var item = new KeyValuePair<NotifyPropertyChangedBase, string>(this, propertyName);
                    if (!Held.Contains(item))
                        Held.Add(item);
                    return;
                }
            }

            Raise(propertyName);
        }

        /// <summary>
        /// Tells that every property may have changed (an empty property name).
        /// </summary>
        protected void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        private void Raise(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
