/*
 * Typed-parameter variant of the async command: the predicate and the delegate receive the command
 * parameter. CanExecuteChanged is raised after each completed or skipped attempt; an exception
 * leaves through the finally block before that call.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Extensions;

namespace App.Platform.Commands
{
    public class AsyncCommand<T> : BaseAsyncCommand, IAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public AsyncCommand( Func<T, Task> execute, Func<T, bool> canExecute = null, Action<Exception> errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            ErrorHandler = errorHandler;
        }

        public bool CanExecute(T parameter)
        {
            return !IsExecuting && (_canExecute?.Invoke(parameter) ?? true);
        }

        public async Task ExecuteAsync(T parameter)
        {
            if (CanExecute(parameter))
            {
                try
                {
                    IsExecuting = true;
                    await _execute(parameter);
                }
                finally
                {
                    IsExecuting = false;
                }
            }

            RaiseCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // A parameter that is not a T, including null, makes the command unavailable.
            return (parameter is T) && CanExecute((T)parameter);
        }

        public override void Execute(object parameter)
        {
            // The cast happens before the task exists, so a parameter of the wrong type throws
            // here instead of reaching ErrorHandler.
            ExecuteAsync((T)parameter).FireAndForgetSafeAsync(ErrorHandler);
        }
    }
}
