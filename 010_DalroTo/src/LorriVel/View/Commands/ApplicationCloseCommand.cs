/*
 * Closes the application's main window as a command, enabled only while both a current application
 * and a main window exist.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DalroTo.LorriVel.View.Commands
{
    public class ApplicationCloseCommand : ICommand
    {
        /// <summary>
        /// Handlers go to the global RequerySuggested event, so WPF re-queries CanExecute on its
        /// own.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return Application.Current != null && Application.Current.MainWindow != null;
        }

        public void Execute(object parameter)
        {
            Application.Current.MainWindow.Close();
        }
    }
}
