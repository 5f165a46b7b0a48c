/*
 * Shared ICommand base for the async commands: it holds the in-progress flag and error handler
 * that subclasses set, and raises CanExecuteChanged on demand.
 */
using System;
using System.Windows.Input;

namespace App.Platform.Commands
{
    public abstract class BaseAsyncCommand : ICommand
    {
        protected bool IsExecuting;
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected Action<Exception> ErrorHandler;
    }
}
