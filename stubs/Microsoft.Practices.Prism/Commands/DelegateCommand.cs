// Stand-in for Prism 4's DelegateCommandBase, DelegateCommand and DelegateCommand<T>: ICommand over an execute delegate and an optional can-execute delegate.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Base of the delegate commands: lets a view model tell the bound controls to ask CanExecute again.
    /// </summary>
    public abstract class DelegateCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Command whose parameter is cast to T; a null parameter becomes default(T).
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase, ICommand
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(T parameter)
        {
            return this.canExecuteMethod == null || this.canExecuteMethod(parameter);
        }

        public void Execute(T parameter)
        {
            this.executeMethod(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute(Cast(parameter));
        }

        void ICommand.Execute(object parameter)
        {
            this.Execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    /// <summary>
    /// Command without a parameter.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod) : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(
                o => executeMethod(),
                canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod())
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }
        }

        public void Execute()
        {
            this.Execute(null);
        }

        public bool CanExecute()
        {
            return this.CanExecute(null);
        }
    }
}
