// Stand-in for Prism 4's CompositeCommand: one command that runs every registered child command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Can execute when it has children and all of them can; executing runs each child in registration order.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (command == this)
            {
                throw new ArgumentException("A composite command cannot be registered with itself.");
            }

            lock (this.registeredCommands)
            {
                if (this.registeredCommands.Contains(command))
                {
                    throw new InvalidOperationException("The command is already registered.");
                }

                this.registeredCommands.Add(command);
            }

            command.CanExecuteChanged += this.OnRegisteredCommandCanExecuteChanged;
            this.OnCanExecuteChanged();
        }

        /// <summary>
        /// Unlike Prism's CompositeCommand, this stub has no activity monitoring through
        /// IActiveAware, no UnregisterCommand and no RegisteredCommands list, so every registered
        /// child always counts here and in Execute and stays registered.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            var commands = this.Snapshot();
            return commands.Length > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in this.Snapshot())
            {
                command.Execute(parameter);
            }
        }

        private ICommand[] Snapshot()
        {
            lock (this.registeredCommands)
            {
                return this.registeredCommands.ToArray();
            }
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
