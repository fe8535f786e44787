/*
 * Base class for model objects that notify on change. SetProperty writes a field and raises
 * PropertyChanged only when the value really differs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Base of the model objects: raises <see cref="PropertyChanged"/> when a value changes.
	/// </summary>
	public abstract class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// The default comparer decides equality, so an equal value, including null over null,
			// leaves the field untouched and returns false.
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
