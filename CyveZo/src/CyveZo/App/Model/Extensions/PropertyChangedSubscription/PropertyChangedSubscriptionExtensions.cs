using System;
using System.ComponentModel;
using System.Linq;

namespace CyveZo.App.Model.Extensions.PropertyChangedSubscription
{
	/// <summary>
	/// Subscribes handlers to changes of named properties; disposing the returned object
	/// unsubscribes them.
	/// </summary>
	public static class PropertyChangedSubscriptionExtensions
	{
		/// <summary>Calls the handler with the property's new value whenever it changes.</summary>
		public static IDisposable SubscribePropertyChanged<T>(this INotifyPropertyChanged source, string propertyName, Action<T> handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException(nameof(handler));
			}

			return SubscribePropertyChanged(source, (propertyName, value => handler((T)value)));
		}

		/// <summary>Calls each handler with the new value of its property whenever that property changes.</summary>
		public static IDisposable SubscribePropertyChanged(this INotifyPropertyChanged source, params (string PropertyName, Action<object> Handler)[] handlers)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}

			var byName = handlers.Where(h => h.PropertyName != null && h.Handler != null).ToLookup(h => h.PropertyName, h => h.Handler);

			void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == null || !byName.Contains(e.PropertyName))
				{
					return;
				}

				var value = sender?.GetType().GetProperty(e.PropertyName)?.GetValue(sender);
				foreach (var handler in byName[e.PropertyName])
				{
					handler(value);
				}
			}

			source.PropertyChanged += OnPropertyChanged;
			return new Subscription(() => source.PropertyChanged -= OnPropertyChanged);
		}

		private sealed class Subscription : IDisposable
		{
			private Action _unsubscribe;

			public Subscription(Action unsubscribe)
			{
				_unsubscribe = unsubscribe;
			}

			public void Dispose()
			{
				System.Threading.Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
			}
		}
	}
}
