/*
 * Adapts a synchronous delegate to ICommand. A null canExecute means the command is always
 * enabled, and CommandManager's requery events decide when bound controls check again.
 */
using System;
using System.Windows.Input;

namespace RAMinator.View
{
	public class RelayCommand : ICommand
	{
		private Action<object> execute;

		private Func<bool> canExecute;

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public RelayCommand(Action<object> execute, Func<bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public bool CanExecute(object parameter)
		{
			return this.canExecute == null || this.canExecute();
		}

		public void Execute(object parameter)
		{
			this.execute(parameter);
		}
	}
}
