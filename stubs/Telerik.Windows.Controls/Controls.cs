// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.dll): headered items control, wrap panel, theme palette and command.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Items control with a header.
    /// </summary>
    public class HeaderedItemsControl : System.Windows.Controls.HeaderedItemsControl
    {
    }

    /// <summary>
    /// Wrap panel.
    /// </summary>
    public class RadWrapPanel : WrapPanel
    {
    }

    /// <summary>
    /// The colours of the Windows 8 theme; Palette is the one instance the theme reads.
    /// </summary>
    public class Windows8Palette
    {
        private static readonly Windows8Palette palette = new Windows8Palette();

        public static Windows8Palette Palette
        {
            get { return palette; }
        }

        public Color AccentColor { get; set; }
    }

    /// <summary>
    /// Command over an execute action and an optional can-execute predicate.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }

        public void InvalidateCanExecute()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
