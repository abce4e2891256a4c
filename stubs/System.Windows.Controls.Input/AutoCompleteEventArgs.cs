// Stand-in for the Silverlight Toolkit's PopulatingEventArgs, PopulatedEventArgs and
// RoutedPropertyChangingEventArgs<T>, the arguments of AutoCompleteBox's overridable steps.
using System.Collections;

namespace System.Windows.Controls
{
    /// <summary>
    /// A search about to run for Parameter, the typed text; Cancel leaves the filling of ItemsSource
    /// to the caller.
    /// </summary>
    public class PopulatingEventArgs : EventArgs
    {
        public PopulatingEventArgs(string parameter)
        {
            this.Parameter = parameter;
        }

        public string Parameter { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A search that ran: Data holds the items that matched.
    /// </summary>
    public class PopulatedEventArgs : EventArgs
    {
        public PopulatedEventArgs(IEnumerable data)
        {
            this.Data = data;
        }

        public IEnumerable Data { get; private set; }
    }

    /// <summary>
    /// A property about to change from OldValue to NewValue; Cancel keeps OldValue.
    /// </summary>
    public class RoutedPropertyChangingEventArgs<T> : EventArgs
    {
        public RoutedPropertyChangingEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }

        public bool Cancel { get; set; }
    }
}
