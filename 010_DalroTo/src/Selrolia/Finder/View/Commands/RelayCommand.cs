/*
 * Adapts delegates to the WPF ICommand interface, so bound controls can run view-model methods.
 * The generic class passes the parameter to its action and predicate; the plain one ignores it. In
 * both, a missing predicate means the command is always enabled, and CanExecuteChanged is tied to
 * CommandManager.RequerySuggested only when a predicate exists.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace DalroTo.Selrolia.Finder.View.Commands
{
	internal class RelayCommand<T> : ICommand
	{
		readonly Action<T> mExecute;
		readonly Predicate<T> mCanExecute;

		public RelayCommand(Action<T> execute) : this(execute, null)
		{
		}

		public RelayCommand(Action<T> execute, Predicate<T> canExecute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			mExecute = execute;
			mCanExecute = canExecute;
		}

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			// The object parameter is cast to T, so a parameter of another type throws
			// InvalidCastException. The predicate is called only when one was given.
			return mCanExecute == null || mCanExecute((T)parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			add { if (mCanExecute != null) CommandManager.RequerySuggested += value; }
			remove { if (mCanExecute != null) CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			mExecute((T)parameter);
		}
	}

	internal class RelayCommand : ICommand
	{
		readonly Action mExecute;
		readonly Func<bool> mCanExecute;

		public RelayCommand(Action execute) : this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			mExecute = execute;
			mCanExecute = canExecute;
		}

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			return mCanExecute == null || mCanExecute();
		}

		public event EventHandler CanExecuteChanged
		{
			// Without a predicate the answer never changes, so handlers are not kept.
			add { if (mCanExecute != null) CommandManager.RequerySuggested += value; }
			remove { if (mCanExecute != null) CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			mExecute();
		}
	}
}
