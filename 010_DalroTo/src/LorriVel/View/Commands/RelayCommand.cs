using System;
using System.Diagnostics;
using System.Windows.Input;

namespace DalroTo.LorriVel.View.Commands {
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other
    /// objects by invoking delegates. The default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    internal class RelayCommand<T> : ICommand {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand" /> class.
        /// </summary>
        /// <remarks><seealso cref="CanExecute" /> will always return true.</remarks>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<T> execute)
            : this(execute, null) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:RelayCommand{T}" /> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        /// <exception cref="System.ArgumentNullException">
        /// If the <see cref="execute" /> argument is null.
        /// </exception>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute) {
            // A missing action is rejected at construction so Execute never has to check for it.
            if (execute == null)
                throw new ArgumentNullException("execute");

            mExecute = execute;
            mCanExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter) {
            // A parameter that is not a T throws InvalidCastException here; a null parameter
            // reaches the predicate as default(T) only when T is a reference type.
            return mCanExecute == null || mCanExecute((T)parameter);
        }

        #region ICommand Members

        /// <summary>
        /// Fires the <see cref="CanExecuteChanged" /> event.
        /// </summary>
        /// <remarks>
        /// A <see cref="CanExecuteChanged" /> event is raised automatically
        /// in WPF >4.5 w/ CommandManager.
        /// </remarks>
        public event EventHandler CanExecuteChanged {
            // Without a predicate the answer never changes, so subscribers are not registered with
            // the CommandManager at all.
            add {
                if (mCanExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove {
                if (mCanExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter) {
            // Casts the same way as CanExecute, so the bound CommandParameter must be a T.
            mExecute((T)parameter);
        }

        #endregion

        #region Data

        private readonly Predicate<T> mCanExecute;
        private readonly Action<T> mExecute;

        #endregion // Data
    }

    /// <summary>
    /// Parameterless variant: the command parameter is ignored in both CanExecute and Execute.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <remarks><seealso cref="CanExecute"/> will always return true.</remarks>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        /// <exception cref="System.ArgumentNullException">If the <see cref="execute"/> argument is null.</exception>
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            mExecute = execute;
            mCanExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return mCanExecute == null || mCanExecute();
        }

        #region ICommand Members
        /// <summary>
        /// Fires the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        /// <remarks>
        /// A <see cref="CanExecuteChanged"/> event is raised automatically
        /// in WPF >4.5 w/ CommandManager.
        /// </remarks>
        public event EventHandler CanExecuteChanged
        {
            // Subscribing only when a predicate exists keeps always-enabled commands off the
            // global RequerySuggested list, which WPF raises on every input change.
            add { if (mCanExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (mCanExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            mExecute();
        }
        #endregion

        #region Data

        private readonly Func<bool> mCanExecute;
        private readonly Action mExecute;

        #endregion // Data
    }
}
