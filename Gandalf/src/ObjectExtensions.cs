/*
 * View-model setter helper: stores a value only when it differs by Equals from the current one,
 * then announces the change. MvvmCross notifiers get RaisePropertyChanged; other
 * INotifyPropertyChanged objects have their PropertyChanged backing field read by reflection and
 * invoked. The callback gets the new value and the event handler fires afterwards, both only on
 * change.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.ViewModels;

namespace Gandalf
{
    public static class ObjectExtensions
    {
        public static bool SetProperty<T>(this object obj, ref T storage, T value, Action<T> executeMethod = null,
            [CallerMemberName] string propertyName = null, EventHandler eventHandler = null)
        {
            var propertyWasSet = SetProperty(ref storage, value);

            if (propertyWasSet)
            {
                var notifier = obj as IMvxNotifyPropertyChanged;

                if (notifier != null)
                {
                    notifier.RaisePropertyChanged(propertyName);
                }
                else if (obj is INotifyPropertyChanged)
                {
                    var ownerType = obj.GetType();
                    // GetDeclaredField looks only at the runtime type, so an event declared in a
                    // base class yields null and nothing is raised.
                    var declaredField = ownerType.GetTypeInfo().GetDeclaredField(nameof(INotifyPropertyChanged.PropertyChanged));

                    var handler = declaredField?.GetValue(obj) as PropertyChangedEventHandler;
                    handler?.Invoke(obj, new PropertyChangedEventArgs(propertyName));
                }

                executeMethod?.Invoke(storage);
                eventHandler?.Invoke(obj, EventArgs.Empty);
            }

            return propertyWasSet;
        }
        
        static bool SetProperty<T>(ref T storage, T value)
        {
            // object.Equals treats two nulls as equal, so setting null over null returns false.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            return true;
        }
    }
}
