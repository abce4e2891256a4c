/*
 * Streams property changes as observables: Changing and Changed carry IObservedChange records
 * holding sender, property name and value. The generic interface hides those streams with
 * sender-typed ones, so an implementer supplies both versions.
 */
using System;
using System.ComponentModel;

namespace Brinotec.Client.Infrastructure.ReactiveUI
{
    public interface IReactiveNotifyPropertyChanged : INotifyPropertyChanged, INotifyPropertyChanging
    {
        IObservable<IObservedChange<object, object>> Changing { get; }
        IObservable<IObservedChange<object, object>> Changed { get; }

        IDisposable SuppressChangeNotifications();
    }


    public interface IReactiveNotifyPropertyChanged<TSender> : IReactiveNotifyPropertyChanged
    {
        /// <summary>
        /// A caller holding only the non-generic interface still sees the object-typed streams, not
        /// these.
        /// </summary>
        new IObservable<IObservedChange<TSender, object>> Changing { get; }
        new IObservable<IObservedChange<TSender, object>> Changed { get; }
    }

    /// <summary>
    /// Both type parameters are covariant, so IObservedChange&lt;Derived, string&gt; converts to
    /// IObservedChange&lt;object, object&gt;; value-type arguments do not convert.
    /// </summary>
    public interface IObservedChange<out TSender, out TValue>
    {
        TSender Sender { get; }
        string PropertyName { get; }
        TValue Value { get; }
    }
}
