using System.Threading.Tasks;
using System.Windows.Input;

namespace App.Platform.Commands
{
    /// <summary>
    /// A command whose work is awaitable.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        bool CanExecute();
    }

    /// <summary>
    /// A command with a typed parameter whose work is awaitable.
    /// </summary>
    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        bool CanExecute(T parameter);
    }
}
