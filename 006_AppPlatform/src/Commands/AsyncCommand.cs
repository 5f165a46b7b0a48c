/*
 * Wraps an async delegate as an ICommand that refuses to start while a run is in progress. Execute
 * starts ExecuteAsync without awaiting it, so failures go to the optional error handler.
 * CanExecuteChanged is raised after each attempt so bound controls query availability again.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Extensions;

namespace App.Platform.Commands
{
    public class AsyncCommand : BaseAsyncCommand, IAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public AsyncCommand( Func<Task> execute, Func<bool> canExecute = null, Action<Exception> errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            ErrorHandler = errorHandler;
        }

        public bool CanExecute()
        {
            // The predicate is consulted only when no run is pending; a null predicate counts as
            // allowed.
            return !IsExecuting && (_canExecute?.Invoke() ?? true);
        }

        public async Task ExecuteAsync()
        {
            if (CanExecute())
            {
                try
                {
                    IsExecuting = true;
                    await _execute();
                }
                catch (Exception)
                {
                    // The catch resets the flag and raises the event itself, because the rethrow
                    // skips the call after the if block.
                    IsExecuting = false;
                    RaiseCanExecuteChanged();
                    throw;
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
            return CanExecute();
        }

        public override void Execute(object parameter)
        {
            ExecuteAsync().FireAndForgetSafeAsync(ErrorHandler);
        }
    }
}
