/*
 * Extends a reactive command with an observable count of running executions and subjects for start
 * and completion; as subjects, both can be pushed to as well as observed.
 */
using System;
using System.Reactive.Subjects;

namespace Brinotec.Client.Infrastructure.ReactiveUI
{
    public interface IReactiveAsyncCommand : IReactiveCommand
    {
        IObservable<int> ItemsInflight { get; }
        ISubject<System.Reactive.Unit> AsyncStartedNotification { get; }
        ISubject<System.Reactive.Unit> AsyncCompletedNotification { get; }
    }
}
