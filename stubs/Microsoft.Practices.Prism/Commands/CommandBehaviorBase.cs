// Stand-in for Prism 4's CommandBehaviorBase<T>: ties an ICommand and its parameter to a control, keeping the control's IsEnabled in step.
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Subclasses hook the control's events and call ExecuteCommand. The control is held weakly.
    /// </summary>
    public class CommandBehaviorBase<T> where T : Control
    {
        private readonly WeakReference targetObject;
        private ICommand command;
        private object commandParameter;

        public CommandBehaviorBase(T targetObject)
        {
            this.targetObject = new WeakReference(targetObject);
        }

        public ICommand Command
        {
            get { return this.command; }
            set
            {
                if (this.command != null)
                {
                    this.command.CanExecuteChanged -= this.OnCommandCanExecuteChanged;
                }

                this.command = value;
                if (this.command != null)
                {
                    this.command.CanExecuteChanged += this.OnCommandCanExecuteChanged;
                    this.UpdateEnabledState();
                }
            }
        }

        public object CommandParameter
        {
            get { return this.commandParameter; }
            set
            {
                if (this.commandParameter != value)
                {
                    this.commandParameter = value;
                    this.UpdateEnabledState();
                }
            }
        }

        protected T TargetObject
        {
            get { return this.targetObject.Target as T; }
        }

        protected virtual void UpdateEnabledState()
        {
            if (this.TargetObject == null)
            {
                this.Command = null;
                this.CommandParameter = null;
            }
            else if (this.Command != null)
            {
                this.TargetObject.IsEnabled = this.Command.CanExecute(this.CommandParameter);
            }
        }

        protected virtual void ExecuteCommand()
        {
            if (this.Command != null)
            {
                this.Command.Execute(this.CommandParameter);
            }
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.UpdateEnabledState();
        }
    }
}
