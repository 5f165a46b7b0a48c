/*
 * Groups several commands into one: it can run only when every member can, and running it executes
 * each member in list order without rechecking CanExecute. An empty list counts as runnable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace App.Platform.Commands
{
    public class CompositeCommand : ICommand
    {
        public List<ICommand> Commands = new List<ICommand>();

        /// <summary>
        /// The no-op default handler lets the event be invoked without a null check, as the
        /// constructors do.
        /// </summary>
        public event EventHandler CanExecuteChanged = (a, b) => { };

        public CompositeCommand()
        {
            CanExecuteChanged(this, new EventArgs());
        }

        public CompositeCommand(params ICommand[] commands)
        {
            Commands.AddRange(commands);
            CanExecuteChanged(this, new EventArgs());
        }

        public bool CanExecute(object parameter)
        {
            return Commands.TrueForAll(command => command.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (var command in Commands)
            {
                command.Execute(parameter);
            }
        }
    }
}
