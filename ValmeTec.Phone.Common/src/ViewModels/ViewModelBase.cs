using ValmeTec.Phone.Controls;
using Platform.Logging;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValmeTec.Phone.Common.ViewModels
{
	/// <summary>
	/// Base class for any viewmodel, implements basic INotifyPropertyChanged functionality and some common methods
	/// </summary>
	public abstract class ViewModelBase : IViewModel, INotifyPropertyChanged
	{
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Binds two values together.
		/// </summary>
		/// <typeparam name="TProperty">Type of property</typeparam>
		/// <param name="member">Reference to backing member</param>
		/// <param name="value">Target value (will set if new)</param>
		/// <param name="caller">Caller string, auto filled</param>
		/// <returns>True if value was set</returns>
		protected bool SetProperty<TProperty>(ref TProperty member, TProperty value, [CallerMemberName] string caller = null)
		{
			// Object.Equals handles null on either side and uses the type's own Equals. An equal
			// value is not stored and raises no notification.
			if (Object.Equals(member, value))
			{
				return false;
			}

			member = value;
			// When called from a setter, the compiler fills caller with the property name.
			OnPropertyChanged(caller);
			return true;
		}

		/// <summary>
		/// Sends notification that property changed.
		/// </summary>
		/// <param name="property">Name of property</param>
		protected void OnPropertyChanged(string property)
		{
			// The handler is copied first, so a subscriber removed between the check and the call
			// cannot leave a null.
			var changed = PropertyChanged;

			if (changed != null)
			{
				changed(this, new PropertyChangedEventArgs(property));
			}
		}
	}
}
