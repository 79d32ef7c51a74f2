/*
 * Wraps a Task-returning delegate as a WPF ICommand so an asynchronous handler can be bound to a
 * control; CommandManager decides when bound controls ask CanExecute again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RAMinator.View
{
	public class AsyncCommand : ICommand
	{
		private readonly Func<object, Task> _execute;
		private readonly Func<bool> _canExecute;

		public AsyncCommand(Func<object, Task> execute) : this(execute, () => true)
		{
		}

		public AsyncCommand(Func<object, Task> execute, Func<bool> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute();
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <summary>
		/// Returns to the caller at the first unfinished await, so the invoking control is not
		/// blocked while the task runs.
		/// </summary>
		public async void Execute(object parameter)
		{
			await _execute(parameter);
		}
	}
}
