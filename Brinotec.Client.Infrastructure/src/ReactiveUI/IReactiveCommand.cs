/*
 * A WPF ICommand that is also an observable of objects, with CanExecute changes exposed as an
 * observable of bool.
 */
using System;
using System.Windows.Input;

namespace Brinotec.Client.Infrastructure.ReactiveUI
{
    public interface IReactiveCommand : ICommand, IObservable<object>
    {
        IObservable<bool> CanExecuteObservable { get; }
    }
}
