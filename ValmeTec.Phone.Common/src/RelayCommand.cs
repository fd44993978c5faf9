using System;
using System.Windows.Input;


namespace ValmeTec.Phone.Common
{
	/// <summary>
	/// Command class with notifications event, command cancellation 
	/// and conditions for enable & disable handling.
	/// </summary>
	public class RelayCommand : ICommand
	{

		#region Constructor/Destructor

		/// <summary>
		/// Create a new command.
		/// </summary>
		/// <param name="execute"></param>
		/// <param name="available"></param>
		public RelayCommand(Action<object> execute, Func<bool> available = null)
		{
			_execute = execute;
			_available = available;
		}

		#endregion

		#region Collbacks

		/// <summary>
		/// Gets called once a command gets executed.
		/// </summary>
		private readonly Action<object> _execute;

		/// <summary>
		/// Gets called when a command is trying to get executed.
		/// </summary>
		private readonly Func<bool> _available;

		#endregion

		#region ICommand Members

		/// <summary>
		/// Check, if the command is available.
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public bool CanExecute(object parameter)
		{
			// With no availability check given, the command is always enabled.
			return _available == null ? true : _available();
		}

		/// <summary>
		/// Execute the command.
		/// </summary>
		/// <param name="parameter"></param>
		public void Execute(object parameter)
		{
			// The callback is called directly, so a command built with a null execute throws here.
			_execute(parameter);
		}

		/// <summary>
		/// Nothing in this class raises this event, so a change in the availability check is not
		/// pushed to bound controls.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		#endregion

	}
}
