using System.Windows.Input;

namespace App.Platform.Commands
{
    /// <summary>
    /// A command whose work is awaitable.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
    }

    /// <summary>
    /// A command with a typed parameter whose work is awaitable.
    /// </summary>
    public interface IAsyncCommand<T> : ICommand
    {
    }
}
