/*
 * Implements ICommand over a delegate pair: Execute casts the parameter to TModel and calls the
 * action, CanExecute casts it and calls the predicate, and CanExecuteChanged fires only when the
 * owner calls OnCanExecuteChanged. The non-generic RelayCommand fixes TModel to object.
 */
using System;
using System.Windows.Input;

namespace ValmeTec.Phone.Common
{
    public class RelayCommand<TModel> : ICommand
    {
        private Action<TModel> execute;
        private Predicate<TModel> predicate;

        /// <summary>
        /// Without a predicate the command can always execute.
        /// </summary>
        public RelayCommand(Action<TModel> execute) : this(execute, parameter => true) { }
        public RelayCommand(Action<TModel> execute, Predicate<TModel> predicate)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            this.execute = execute;
            this.predicate = predicate;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // A parameter of another type makes the cast throw InvalidCastException.
            return predicate((TModel)parameter);
        }

        public void Execute(object parameter)
        {
            execute((TModel)parameter);
        }

        public void OnCanExecuteChanged()
        {
            // Copying the handler first keeps a subscriber removed between the null check and the
            // call from causing a NullReferenceException.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public sealed class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute) : this(execute, parameter => true) { }
        public RelayCommand(Action<object> execute, Predicate<object> predicate) : base(execute, predicate) { }
    }
}
